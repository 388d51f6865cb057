using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace AlnoNor
{
    internal class InstanceNameTag
    {
        private static readonly string fontFace = Strings.LabelFont();
        #region Field
        private static readonly Color backgroundColor = Color.FromArgb(150, 70, 70, 90);

        private readonly string name;

        private Point3d location;

        private readonly float width;

        private readonly float height;

        private readonly int fontSize = 9;
        #endregion

        private static readonly double[] offsets = CreateOffsets();

        private static string GetFontFace() => fontFace;

        public InstanceNameTag(InstanceObject instanceObject)
        {
            name = instanceObject.InstanceDefinition.Name;
            int index = instanceObject.InstanceDefinition.Index;
            BoundingBox boundingBox = instanceObject.Geometry.GetBoundingBox(accurate: true);
            location = boundingBox.PointAt(GetOffset(index), GetOffset(index + 1), GetOffset(index + 2));
            SizeF sizeF = Widget.MeasureText(name, fontSize, GetFontFace());
            width = 2f + sizeF.Width;
            height = 2f + sizeF.Height;
        }

        public void Draw(DrawEventArgs drawEventArgs)
        {
            Point2d point2d = drawEventArgs.Viewport.WorldToClient(location);
            drawEventArgs.Display.DrawRoundedRectangle(new PointF((float)point2d.X, (float)point2d.Y), width * drawEventArgs.Display.DpiScale, height * drawEventArgs.Display.DpiScale, 3f * drawEventArgs.Display.DpiScale, Color.Black, 0f, backgroundColor);
            drawEventArgs.Display.Draw2dText(name, Color.White, location, centered: true, (int)(fontSize * drawEventArgs.Display.DpiScale));
        }

        private static double[] CreateOffsets()
        {
            double[] array = new double[1000];
            Random random = new Random();
            for (int i = 0; i < 1000; i++)
            {
                array[i] = random.NextDouble() * 0.5 + 0.25;
            }
            return array;
        }

        private static double GetOffset(int index)
        {
            return offsets[index % 1000];
        }
    }
}
