namespace AlnoNor
{
    internal static class Menu
    {
        public static string VisualizeWorldXY => "WorldXY";
        public static string VisualizeWorldZX => "WorldZX";
        public static string VisualizeWorldYZ => "WorldYZ";
        public static string SelectCPlane => "Origin of the new construction plane";
        public static string ReversePlane => "Direction of the Y axis";
        public static string NewRotatePlane => "Direction of the X axis";
        public static string RotateWorldXY => "WorldXY";
        public static string RotateWorldYZ => "WorldYZ";
        public static string RotateWorldZX => "WorldZX";
        public static string VisualizeCurrent => "Current";
    }
}
