// Stand-in for the host's API (RhinoCommon): view capture. It does not render: the picture is the background,
// the grid and axes if asked, and the bounding-box edges of the visible objects, projected through the viewport.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Display
{
    public class ViewCapture
    {
        static readonly Color background = Color.FromArgb(190, 190, 190);
        static readonly int[,] boxEdges = { { 0, 1 }, { 1, 2 }, { 2, 3 }, { 3, 0 }, { 4, 5 }, { 5, 6 }, { 6, 7 }, { 7, 4 }, { 0, 4 }, { 1, 5 }, { 2, 6 }, { 3, 7 } };

        public int Width { get; set; }
        public int Height { get; set; }
        public bool ScaleScreenItems { get; set; }
        public bool DrawAxes { get; set; }
        public bool DrawGrid { get; set; }
        public bool DrawGridAxes { get; set; }
        public bool TransparentBackground { get; set; }
        /// <summary>Kept as set; the stand-in does no realtime rendering.</summary>
        public int RealtimeRenderPasses { get; set; }

        /// <summary>A Width x Height picture of the view's active viewport (the view's size when they are not set).</summary>
        public Bitmap CaptureToBitmap(RhinoView sourceView)
        {
            var viewport = sourceView.ActiveViewport;
            var client = viewport.Bounds;
            int width = Width > 0 ? Width : client.Width, height = Height > 0 ? Height : client.Height;
            float scale = Math.Min(width / (float)client.Width, height / (float)client.Height);
            float penWidth = ScaleScreenItems ? Math.Max(1, scale) : 1;

            PointF ToPicture(Point3d p)
            {
                var c = viewport.WorldToClient(p);
                return new PointF((float)(c.X - client.Left - client.Width / 2.0) * scale + width / 2f, (float)(c.Y - client.Top - client.Height / 2.0) * scale + height / 2f);
            }

            var bitmap = new Bitmap(width, height);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.Clear(TransparentBackground ? Color.Transparent : background);
                void Line(Point3d a, Point3d b, Color color)
                {
                    using (var pen = new Pen(color, penWidth)) g.DrawLine(pen, ToPicture(a), ToPicture(b));
                }

                var cplane = viewport.ConstructionPlane();
                if (DrawGrid)
                    for (int i = -10; i <= 10; i++)
                    {
                        var color = i % 5 == 0 ? Color.FromArgb(140, 140, 140) : Color.FromArgb(170, 170, 170);
                        Line(cplane.PointAt(i, -10), cplane.PointAt(i, 10), color);
                        Line(cplane.PointAt(-10, i), cplane.PointAt(10, i), color);
                    }
                if (DrawGridAxes)
                {
                    Line(cplane.Origin, cplane.PointAt(10, 0), Color.DarkRed);
                    Line(cplane.Origin, cplane.PointAt(0, 10), Color.DarkGreen);
                }

                var doc = sourceView.Document;
                var settings = new ObjectEnumeratorSettings { VisibleFilter = true };
                foreach (var o in doc.Objects.GetObjectList(settings))
                    foreach (var (box, color) in Boxes(o, doc, null))
                    {
                        var corners = box.GetCorners();
                        for (int e = 0; e < boxEdges.GetLength(0); e++)
                            Line(corners[boxEdges[e, 0]], corners[boxEdges[e, 1]], color);
                    }

                if (DrawAxes)
                {
                    // The world axes icon in the lower left corner: each axis as the viewport shows it, 30 pixels for a full length.
                    var corner = new PointF(40 * scale, height - 40 * scale);
                    var origin = viewport.WorldToClient(Point3d.Origin);
                    viewport.GetWorldToScreenScale(Point3d.Origin, out double pixelsPerUnit);
                    foreach (var (axis, color) in new[] { (Vector3d.XAxis, Color.Red), (Vector3d.YAxis, Color.Green), (Vector3d.ZAxis, Color.Blue) })
                    {
                        var tip = viewport.WorldToClient(Point3d.Origin + axis);
                        float k = (float)(30 / pixelsPerUnit) * scale;
                        using (var pen = new Pen(color, penWidth))
                            g.DrawLine(pen, corner, new PointF(corner.X + (float)(tip.X - origin.X) * k, corner.Y + (float)(tip.Y - origin.Y) * k));
                    }
                }
            }
            return bitmap;
        }

        /// <summary>The bounding boxes an object shows, with their colours: an instance shows its definition's members.</summary>
        static IEnumerable<(BoundingBox, Color)> Boxes(RhinoObject o, RhinoDoc doc, Color? parentColor)
        {
            var a = o.Attributes;
            var color = a.ColorSource == ObjectColorSource.ColorFromObject ? a.ObjectColor
                : a.ColorSource == ObjectColorSource.ColorFromParent && parentColor.HasValue ? parentColor.Value
                : doc.Layers.FindIndex(a.LayerIndex)?.Color ?? Color.Black;
            if (o is InstanceObject)
                return o.GetSubObjects().SelectMany(member => Boxes(member, doc, color));
            var box = o.GetBoundingBox();
            return box.IsValid ? new[] { (box, color) } : Enumerable.Empty<(BoundingBox, Color)>();
        }
    }
}
