// Stand-in for the host's API (RhinoCommon): the display pipeline. It renders nothing: every draw call is
// recorded as a short readable line (world points x,y,z; screen points x,y in client pixels).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.Display
{
    public enum PointStyle { Simple = 0, X = 3 }

    public class DisplayMaterial : IDisposable
    {
        public DisplayMaterial(Color diffuse, double transparency) { Diffuse = diffuse; Transparency = transparency; }
        public Color Diffuse { get; set; }
        public double Transparency { get; set; }
        public void Dispose() { }
    }

    /// <summary>A bitmap for the display; the pipeline only records its size, so the source bitmap may be disposed.</summary>
    public class DisplayBitmap : IDisposable
    {
        public DisplayBitmap(Bitmap bitmap) { Size = bitmap.Size; }
        internal Size Size { get; }
        internal bool IsDisposed { get; private set; }
        public void Dispose() { IsDisposed = true; }
    }

    public class DisplayPipeline
    {
        readonly List<string> record = new List<string>();

        internal DisplayPipeline(RhinoViewport viewport) { Viewport = viewport; }

        public RhinoViewport Viewport { get; }

        /// <summary>The stand-in's screens have 96 dpi: no scaling.</summary>
        public float DpiScale => 1f;

        /// <summary>What was drawn with this pipeline, one line per call.</summary>
        internal IReadOnlyList<string> Lines => record;

        internal void Record(string line) => record.Add(line);

        #region text of the record
        internal static string Text(double d)
        {
            d = Math.Round(d, 3);
            return (d == 0 ? 0 : d).ToString("0.###", CultureInfo.InvariantCulture);
        }
        internal static string Text(Point3d p) => $"{Text(p.X)},{Text(p.Y)},{Text(p.Z)}";
        internal static string Text(Point2d p) => $"{Text(p.X)},{Text(p.Y)}";
        internal static string Text(PointF p) => $"{Text(p.X)},{Text(p.Y)}";
        internal static string Text(Line l) => $"{Text(l.From)} - {Text(l.To)}";
        internal static string Text(Color c) =>
            c.IsNamedColor ? c.Name : c.A == 255 ? $"rgb({c.R},{c.G},{c.B})" : $"argb({c.A},{c.R},{c.G},{c.B})";
        static string Quote(string s) => "\"" + s + "\"";
        #endregion

        public void DrawPoint(Point3d point) => Record($"DrawPoint {Text(point)}");

        public void DrawPoints(IEnumerable<Point3d> points, PointStyle style, Color strokeColor, Color fillColor, float radius,
            float strokeWidth, float secondarySize, float rotationRadians, bool diameterIsInPixels, bool autoScaleForDpi)
        {
            string colors = strokeColor == fillColor ? Text(strokeColor) : $"{Text(strokeColor)}/{Text(fillColor)}";
            Record($"DrawPoints {style} {colors} {Text(radius)} at {string.Join(" ", points.Select(Text))}");
        }

        public void DrawLine(Line line, Color color, int thickness) => Record($"DrawLine {Text(line)} {Text(color)} {thickness}");
        public void DrawLine(Point3d from, Point3d to, Color color) => DrawLine(new Line(from, to), color, 1);
        public void DrawLine(Point3d from, Point3d to, Color color, int thickness) => DrawLine(new Line(from, to), color, thickness);

        public void DrawArrow(Line line, Color color, double screenSize, double relativeSize) =>
            Record($"DrawArrow {Text(line)} {Text(color)} {Text(screenSize)}");

        public void DrawArrows(IEnumerable<Line> lines, Color color) =>
            Record($"DrawArrows {Text(color)}: {string.Join(", ", lines.Select(Text))}");

        public void DrawPolygon(IEnumerable<Point3d> polygon, Color color, bool filled) =>
            Record($"DrawPolygon {string.Join(" ", polygon.Select(Text))} {Text(color)} {(filled ? "filled" : "open")}");

        public void DrawRoundedRectangle(PointF center, float pixelWidth, float pixelHeight, float cornerRadius, Color strokeColor, float strokeWidth, Color fillColor) =>
            Record($"DrawRoundedRectangle at {Text(center)} {Text(pixelWidth)}x{Text(pixelHeight)} radius {Text(cornerRadius)} stroke {Text(strokeColor)} {Text(strokeWidth)} fill {Text(fillColor)}");

        /// <summary>Text at a world point, drawn flat on the screen where the point shows.</summary>
        public void Draw2dText(string text, Color color, Point3d worldLocation, bool centered, int height) =>
            Record($"Draw2dText {Quote(text)} at {Text(Viewport.WorldToClient(worldLocation))} (world {Text(worldLocation)}) {Text(color)} {height}{(centered ? " centered" : "")}");

        public void Draw2dText(string text, Color color, Point2d screenLocation, bool centered, int height, string fontFace) =>
            Record($"Draw2dText {Quote(text)} at {Text(screenLocation)} {Text(color)} {height} {fontFace}{(centered ? " centered" : "")}");

        public void Draw2dLine(PointF from, PointF to, Color color, float thickness) =>
            Record($"Draw2dLine {Text(from)} - {Text(to)} {Text(color)} {Text(thickness)}");

        public void Draw3dText(string text, Color color, Plane textPlane, double height, string fontface) =>
            Record($"Draw3dText {Quote(text)} at {Text(textPlane.Origin)} {Text(color)} {Text(height)} {fontface}");

        public void DrawPoint(Point3d point, Color color) => Record($"DrawPoint {Text(point)} {Text(color)}");

        public void DrawCurve(Curve curve, Color color) =>
            Record($"DrawCurve {curve} {Text(curve.PointAtStart)} - {Text(curve.PointAtEnd)} {Text(color)}");

        public void DrawBrepWires(Brep brep, Color color)
        {
            var box = brep.GetBoundingBox(true);
            Record($"DrawBrepWires {brep} box {Text(box.Min)} - {Text(box.Max)} {Text(color)}");
        }

        public void DrawMeshWires(Mesh mesh, Color color) =>
            Record($"DrawMeshWires mesh of {mesh.Vertices.Count} vertices, {mesh.Faces.Count} faces {Text(color)}");

        public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) =>
            Record($"DrawMeshShaded mesh of {mesh.Vertices.Count} vertices, {mesh.Faces.Count} faces {Text(material.Diffuse)} transparency {Text(material.Transparency)}");

        public void DrawBitmap(DisplayBitmap bitmap, int left, int top)
        {
            if (bitmap.IsDisposed) throw new ObjectDisposedException(nameof(DisplayBitmap));
            Record($"DrawBitmap {bitmap.Size.Width}x{bitmap.Size.Height} at {left},{top}");
        }
    }
}
