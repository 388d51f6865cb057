using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Linq;

namespace 뵊
{
    internal class 뵣
    {
        private Line[] boxLines;

        private Point3d[] boxCorners;

        private Line[] instanceLines;

        private Point3d[] selectedCorners;

        private readonly 뵝 owner;
        #region tags
        private BoundingBox bounds = BoundingBox.Empty;

        private int lineThickness = 2;

        private bool hidden = false;
        #endregion
        public 뵣(뵝 tagging) => owner = tagging;

        public PointF 뵊(RhinoViewport viewport)
        {
            if (selectedCorners == null)
            {
                return viewport.Bounds.Location;
            }
            float num = float.MaxValue;
            float num2 = float.MinValue;
            float num3 = 0f;
            Point3d[] array = selectedCorners;
            for (int i = 0; i < array.Length; i++)
            {
                Point2d point2d = viewport.WorldToClient(array[i]);
                float num4 = (float)point2d.Y;
                num3 += (float)point2d.X;
                if (num > num4)
                {
                    num = num4;
                }
                if (num2 < num4)
                {
                    num2 = num4;
                }
            }
            num3 *= 0.125f;
            return new PointF(num3, num + (num - num2) / 4f);
        }

        public BoundingBox GetBounds()
        {
            return bounds;
        }

        private void SetBounds(BoundingBox box)
        {
            bounds = box;
        }

        public void 뵊(BoundingBox box, BoundingBox selectedBox, Transform transform)
        {
            SetSelectedCorners(selectedBox);
            box.Transform(Transform.Scale(box.Center, 1.1));
            bounds.Union(box);
            Line[] array = CreateCornerLines(box);
            boxCorners = box.GetCorners();
            if (array != null)
            {
                var list = new System.Collections.Generic.List<Line>();
                foreach (Line line in array.Where(p => p.IsValid && p.Length > 0))
                {
                    Line transformed = line;
                    transformed.Transform(transform);
                    if (transformed.IsValid && transformed.Length > 0)
                    {
                        list.Add(transformed);
                    }
                }
                for (int j = 0; j < boxCorners.Length; j++)
                {
                    boxCorners[j].Transform(transform);
                }
                boxLines = list.ToArray();
            }
        }


        /// <summary>
        /// Select된 Brep들의 GeometryBoundingBox.
        /// </summary>
        public void 뵊(RhinoObject[] selectedBreps)
        {
            if (selectedBreps.Length == 0)
            {
                return;
            }
            BoundingBox boundingBox = BoundingBox.Empty;
            foreach (var selectedBrep in selectedBreps.Select(p => p.Geometry.GetBoundingBox(true)))
            {
                boundingBox.Union(selectedBrep);
            }
            SetSelectedCorners(boundingBox);
            boundingBox.Transform(Transform.Scale(boundingBox.Center, 1.1));
            bounds.Union(boundingBox);
            SetLineThickness((봉.뵊(봁.봗)) ? 4 : 2);
            SetHidden(봉.뵊(봁.봣));
        }

        public void 뵊(BoundingBox[] instanceBoxes)
        {
            var list = new System.Collections.Generic.List<Line>();
            var array = instanceBoxes;
            foreach (var instanceBox in array)
            {
                list.AddRange(CreateCornerLines(instanceBox));
                bounds.Union(instanceBox);
            }
            instanceLines = list.ToArray();
            SetHidden(봉.뵊(봁.봣));
        }

        public void 뵊(RhinoViewport activeViewport, RhinoObject[] selectedBreps)
        {
            Plane constructionPlane = activeViewport.ConstructionPlane();
            if (selectedBreps.Length != 0 && IsRotatedPlane(constructionPlane))
            {
                selectedBreps[0].Geometry.GetBoundingBox(constructionPlane, out Box selectedBox);
                for (int i = 1; i < selectedBreps.Length; i++)
                {
                    selectedBreps[i].Geometry.GetBoundingBox(constructionPlane, out Box box);
                    if (box.IsValid)
                    {
                        selectedBox.Union(box.PointAt(0.0, 0.0, 0.0));
                        selectedBox.Union(box.PointAt(1.0, 1.0, 1.0));
                    }
                }
                selectedBox.Transform(Transform.Scale(selectedBox.Center, 1.1));
                boxCorners = selectedBox.GetCorners();
                boxLines = CreateCornerLines(selectedBox);
            }
            else
            {
                BoundingBox empty = BoundingBox.Empty;
                foreach (RhinoObject rhinoObject in selectedBreps)
                {
                    empty.Union(rhinoObject.Geometry.GetBoundingBox(accurate: false));
                }
                empty.Transform(Transform.Scale(empty.Center, 1.1));
                SetBounds(empty);
                boxCorners = GetBounds().GetCorners();
                boxLines = CreateCornerLines(GetBounds());
            }
        }


        public int GetLineThickness() => lineThickness;
        public void SetLineThickness(int thickness) => lineThickness = thickness;

        public bool IsHidden() => hidden;

        private void SetHidden(bool isHidden) => hidden = isHidden;

        /// <summary>
        /// Bounding Box 그리기.
        /// (Tag 포함).
        /// </summary>
        public void Draw(DrawEventArgs drawEvent, bool bb_점)
        {
            if (boxLines != null && !IsHidden())
            {
                봒 dragType = owner.볨();
                봰 casePart = owner.봗().뵊();

                // Bounding Box 그리기.
                Line[] array = boxLines;
                for (int m = 0; m < array.Length; m++)
                {
                    drawEvent.Display.DrawLine(array[m], Color.Silver, GetLineThickness());
                }

                if (bb_점)
                {
                    Color color = ((dragType == 봒.봕) ? Color.RoyalBlue : Color.Teal);
                    drawEvent.Display.DrawPoints(boxCorners, PointStyle.X, color, color, 4f, 0f, 0f, 0f, true, true);
                }
                if (dragType == 봒.봕 && instanceLines != null && casePart == 봰.봚)
                {
                    Line[] array2 = instanceLines;
                    for (int m = 0; m < array2.Length; m++)
                    {
                        drawEvent.Display.DrawLine(array2[m], Color.LightGray, 1);
                    }
                }
            }
        }

        /// <summary>
        /// 멤버 변수 초기화.
        /// </summary>
        public void Reset()
        {
            boxLines = null;
            boxCorners = null;
            selectedCorners = null;
            instanceLines = null;
            SetBounds(BoundingBox.Empty);
        }

        private void SetSelectedCorners(BoundingBox box)
        {
            selectedCorners = box.GetCorners();
        }

        private static Line[] CreateCornerLines(BoundingBox p0)
        {
            return (from p in new[] {
                    new Line(p0.PointAt(0.0, 0.0, 0.0), p0.PointAt(0.1, 0.0, 0.0)), new Line(p0.PointAt(0.9, 0.0, 0.0), p0.PointAt(1.0, 0.0, 0.0)), new Line(p0.PointAt(0.0, 0.0, 0.0), p0.PointAt(0.0, 0.1, 0.0)), new Line(p0.PointAt(0.0, 0.9, 0.0), p0.PointAt(0.0, 1.0, 0.0)), new Line(p0.PointAt(1.0, 0.1, 0.0), p0.PointAt(1.0, 0.0, 0.0)), new Line(p0.PointAt(1.0, 1.0, 0.0), p0.PointAt(1.0, 0.9, 0.0)), new Line(p0.PointAt(0.1, 1.0, 0.0), p0.PointAt(0.0, 1.0, 0.0)), new Line(p0.PointAt(1.0, 1.0, 0.0), p0.PointAt(0.9, 1.0, 0.0)), new Line(p0.PointAt(0.0, 0.0, 0.0), p0.PointAt(0.0, 0.0, 0.1)), new Line(p0.PointAt(0.0, 0.0, 0.9), p0.PointAt(0.0, 0.0, 1.0)), new Line(p0.PointAt(1.0, 0.0, 0.0), p0.PointAt(1.0, 0.0, 0.1)), new Line(p0.PointAt(1.0, 0.0, 0.9), p0.PointAt(1.0, 0.0, 1.0)), new Line(p0.PointAt(1.0, 1.0, 0.0), p0.PointAt(1.0, 1.0, 0.1)), new Line(p0.PointAt(1.0, 1.0, 0.9), p0.PointAt(1.0, 1.0, 1.0)), new Line(p0.PointAt(0.0, 1.0, 0.0), p0.PointAt(0.0, 1.0, 0.1)), new Line(p0.PointAt(0.0, 1.0, 0.9), p0.PointAt(0.0, 1.0, 1.0)), new Line(p0.PointAt(0.0, 0.0, 1.0), p0.PointAt(0.1, 0.0, 1.0)), new Line(p0.PointAt(0.9, 0.0, 1.0), p0.PointAt(1.0, 0.0, 1.0)), new Line(p0.PointAt(0.0, 0.0, 1.0), p0.PointAt(0.0, 0.1, 1.0)), new Line(p0.PointAt(0.0, 0.9, 1.0), p0.PointAt(0.0, 1.0, 1.0)), new Line(p0.PointAt(1.0, 0.1, 1.0), p0.PointAt(1.0, 0.0, 1.0)), new Line(p0.PointAt(1.0, 1.0, 1.0), p0.PointAt(1.0, 0.9, 1.0)), new Line(p0.PointAt(0.1, 1.0, 1.0), p0.PointAt(0.0, 1.0, 1.0)), new Line(p0.PointAt(1.0, 1.0, 1.0), p0.PointAt(0.9, 1.0, 1.0)) }
                     where p.Length > 0.00001
                     select p
                    ).ToArray();
        }

        private static bool IsRotatedPlane(Plane plane)
        {
            if (!(Math.Abs(plane.XAxis.X) + Math.Abs(plane.XAxis.Y) + Math.Abs(plane.XAxis.Z) > 1.000001))
            {
                return Math.Abs(plane.YAxis.X) + Math.Abs(plane.YAxis.Y) + Math.Abs(plane.YAxis.Z) > 1.000001;
            }
            return true;
        }

        private static Line[] CreateCornerLines(Box p0)
        {
            return (from p in new[] {
                    new Line(p0.PointAt(0.0, 0.0, 0.0), p0.PointAt(0.1, 0.0, 0.0)), new Line(p0.PointAt(0.9, 0.0, 0.0), p0.PointAt(1.0, 0.0, 0.0)), new Line(p0.PointAt(0.0, 0.0, 0.0), p0.PointAt(0.0, 0.1, 0.0)), new Line(p0.PointAt(0.0, 0.9, 0.0), p0.PointAt(0.0, 1.0, 0.0)), new Line(p0.PointAt(1.0, 0.1, 0.0), p0.PointAt(1.0, 0.0, 0.0)), new Line(p0.PointAt(1.0, 1.0, 0.0), p0.PointAt(1.0, 0.9, 0.0)), new Line(p0.PointAt(0.1, 1.0, 0.0), p0.PointAt(0.0, 1.0, 0.0)), new Line(p0.PointAt(1.0, 1.0, 0.0), p0.PointAt(0.9, 1.0, 0.0)), new Line(p0.PointAt(0.0, 0.0, 0.0), p0.PointAt(0.0, 0.0, 0.1)), new Line(p0.PointAt(0.0, 0.0, 0.9), p0.PointAt(0.0, 0.0, 1.0)), new Line(p0.PointAt(1.0, 0.0, 0.0), p0.PointAt(1.0, 0.0, 0.1)), new Line(p0.PointAt(1.0, 0.0, 0.9), p0.PointAt(1.0, 0.0, 1.0)), new Line(p0.PointAt(1.0, 1.0, 0.0), p0.PointAt(1.0, 1.0, 0.1)), new Line(p0.PointAt(1.0, 1.0, 0.9), p0.PointAt(1.0, 1.0, 1.0)), new Line(p0.PointAt(0.0, 1.0, 0.0), p0.PointAt(0.0, 1.0, 0.1)), new Line(p0.PointAt(0.0, 1.0, 0.9), p0.PointAt(0.0, 1.0, 1.0)), new Line(p0.PointAt(0.0, 0.0, 1.0), p0.PointAt(0.1, 0.0, 1.0)), new Line(p0.PointAt(0.9, 0.0, 1.0), p0.PointAt(1.0, 0.0, 1.0)), new Line(p0.PointAt(0.0, 0.0, 1.0), p0.PointAt(0.0, 0.1, 1.0)), new Line(p0.PointAt(0.0, 0.9, 1.0), p0.PointAt(0.0, 1.0, 1.0)), new Line(p0.PointAt(1.0, 0.1, 1.0), p0.PointAt(1.0, 0.0, 1.0)), new Line(p0.PointAt(1.0, 1.0, 1.0), p0.PointAt(1.0, 0.9, 1.0)), new Line(p0.PointAt(0.1, 1.0, 1.0), p0.PointAt(0.0, 1.0, 1.0)), new Line(p0.PointAt(1.0, 1.0, 1.0), p0.PointAt(0.9, 1.0, 1.0)) }
                     where p.Length > 0.00001
                     select p
                    ).ToArray();
        }
    }
}
