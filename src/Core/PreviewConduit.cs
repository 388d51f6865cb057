namespace AlnoNor
{
    using System.Collections.Generic;
    using Rhino.Display;
    using Rhino.Geometry;
    using Color = System.Drawing.Color;

    internal class PreviewConduit : DisplayConduit
    {
        static readonly Color color = Color.DodgerBlue;
        readonly List<GeometryBase> items = new List<GeometryBase>();
        BoundingBox box = BoundingBox.Empty;

        public void Clear()
        {
            items.Clear();
            box = BoundingBox.Empty;
        }

        public bool Add(GeometryBase geometry)
        {
            if (geometry is Surface surface) geometry = surface.ToBrep();
            if (!(geometry is Curve || geometry is Brep || geometry is Mesh || geometry is Point) || !geometry.IsValid) return false;
            items.Add(geometry);
            box.Union(geometry.GetBoundingBox(false));
            return true;
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e) => e.IncludeBoundingBox(box);

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            foreach (var geometry in items)
                switch (geometry)
                {
                    case Curve curve: e.Display.DrawCurve(curve, color); break;
                    case Brep brep: e.Display.DrawBrepWires(brep, color); break;
                    case Mesh mesh: e.Display.DrawMeshWires(mesh, color); break;
                    case Point point: e.Display.DrawPoint(point.Location, color); break;
                }
        }
    }
}
