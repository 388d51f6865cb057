namespace AlnoNor
{
    #region NewEnglish

    internal static class NewEnglish
    {
        #region 新英文名称

        public static string VisualizeWorldXY
        {
            get => Menu.VisualizeWorldXY;
        }
        public static string VisualizeWorldZX
        {
            get => Menu.VisualizeWorldZX;
        }
        public static string VisualizeWorldYZ
        {
            get => Menu.VisualizeWorldYZ;
        }
        public static string SelectCPlane
        {
            get => Menu.SelectCPlane;
        }
        public static string ReversePlane
        {
            get => Menu.ReversePlane;
        }
        public static string NewRotatePlane
        {
            get => Menu.NewRotatePlane;
        }
        public static string RotateWorldXY
        {
            get => Menu.RotateWorldXY;
        }
        public static string RotateWorldYZ
        {
            get => Menu.RotateWorldYZ;
        }
        public static string RotateWorldZX
        {
            get => Menu.RotateWorldZX;
        }
        public static string VisualizeCurrent
        {
            get => Menu.VisualizeCurrent;
        }

        #endregion
      
    }

    #endregion
}
