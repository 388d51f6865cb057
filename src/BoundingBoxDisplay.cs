using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Linq;

namespace AlnoNor
{
    internal class BoundingBoxDisplay
    {
        private Line[] boxLines;

        private Point3d[] boxCorners;

        private Line[] instanceLines;

        private Point3d[] selectedCorners;

        private readonly EditSession owner;
        #region tags
        private BoundingBox bounds = BoundingBox.Empty;

        private int lineThickness = 2;

        private bool hidden = false;
        #endregion
        public BoundingBoxDisplay(EditSession session) => owner = session;

        public PointF GetLabelAnchor(RhinoViewport viewport)
        {
            if (selectedCorners == null)
            {
                return viewport.Bounds.Location;
            }
            float minY = float.MaxValue;
            float maxY = float.MinValue;
            float centerX = 0f;
            for (int i = 0; i < selectedCorners.Length; i++)
            {
                Point2d point2d = viewport.WorldToClient(selectedCorners[i]);
                float y = (float)point2d.Y;
                centerX += (float)point2d.X;
                if (minY > y)
                {
                    minY = y;
                }
                if (maxY < y)
                {
                    maxY = y;
                }
            }
            centerX *= 0.125f;
            return new PointF(centerX, minY + (minY - maxY) / 4f);
        }

        public BoundingBox GetBounds()
        {
            return bounds;
        }

        private void SetBounds(BoundingBox box)
        {
            bounds = box;
        }

        public void SetTransformedBox(BoundingBox box, BoundingBox selectedBox, Transform transform)
        {
            SetSelectedCorners(selectedBox);
            box.Transform(Transform.Scale(box.Center, 1.1));
            bounds.Union(box);
            Line[] cornerLines = CreateCornerLines(box);
            boxCorners = box.GetCorners();
            if (cornerLines != null)
            {
                var list = new System.Collections.Generic.List<Line>();
                foreach (Line line in cornerLines.Where(p => p.IsValid && p.Length > 0))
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
        public void SetSelection(RhinoObject[] selectedObjects)
        {
            if (selectedObjects.Length == 0)
            {
                return;
            }
            BoundingBox boundingBox = BoundingBox.Empty;
            foreach (var objectBox in selectedObjects.Select(p => p.Geometry.GetBoundingBox(true)))
            {
                boundingBox.Union(objectBox);
            }
            SetSelectedCorners(boundingBox);
            boundingBox.Transform(Transform.Scale(boundingBox.Center, 1.1));
            bounds.Union(boundingBox);
            SetLineThickness((Preferences.Get(Preference.ThickBoundingBoxLines)) ? 4 : 2);
            SetHidden(Preferences.Get(Preference.HideBoundingBox));
        }

        public void SetInstanceBoxes(BoundingBox[] instanceBoxes)
        {
            var list = new System.Collections.Generic.List<Line>();
            foreach (var instanceBox in instanceBoxes)
            {
                list.AddRange(CreateCornerLines(instanceBox));
                bounds.Union(instanceBox);
            }
            instanceLines = list.ToArray();
            SetHidden(Preferences.Get(Preference.HideBoundingBox));
        }

        public void SetSelectionInPlane(RhinoViewport activeViewport, RhinoObject[] selectedObjects)
        {
            Plane constructionPlane = activeViewport.ConstructionPlane();
            if (selectedObjects.Length != 0 && IsRotatedPlane(constructionPlane))
            {
                selectedObjects[0].Geometry.GetBoundingBox(constructionPlane, out Box selectedBox);
                for (int i = 1; i < selectedObjects.Length; i++)
                {
                    selectedObjects[i].Geometry.GetBoundingBox(constructionPlane, out Box box);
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
                BoundingBox selectionBox = BoundingBox.Empty;
                foreach (RhinoObject rhinoObject in selectedObjects)
                {
                    selectionBox.Union(rhinoObject.Geometry.GetBoundingBox(accurate: false));
                }
                selectionBox.Transform(Transform.Scale(selectionBox.Center, 1.1));
                SetBounds(selectionBox);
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
        public void Draw(DrawEventArgs drawEvent, bool drawCorners)
        {
            if (boxLines != null && !IsHidden())
            {
                EditKind editKind = owner.GetKind();
                OutsideMode outsideMode = owner.GetInstanceModeSwitch().CurrentMode();

                // Bounding Box 그리기.
                for (int m = 0; m < boxLines.Length; m++)
                {
                    drawEvent.Display.DrawLine(boxLines[m], Color.Silver, GetLineThickness());
                }

                if (drawCorners)
                {
                    Color color = ((editKind == EditKind.Block) ? Color.RoyalBlue : Color.Teal);
                    drawEvent.Display.DrawPoints(boxCorners, PointStyle.X, color, color, 4f, 0f, 0f, 0f, true, true);
                }
                if (editKind == EditKind.Block && instanceLines != null && outsideMode == OutsideMode.Shown)
                {
                    for (int m = 0; m < instanceLines.Length; m++)
                    {
                        drawEvent.Display.DrawLine(instanceLines[m], Color.LightGray, 1);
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

        private static Line[] CreateCornerLines(BoundingBox box)
        {
            return (from p in new[] {
                    new Line(box.PointAt(0.0, 0.0, 0.0), box.PointAt(0.1, 0.0, 0.0)), new Line(box.PointAt(0.9, 0.0, 0.0), box.PointAt(1.0, 0.0, 0.0)), new Line(box.PointAt(0.0, 0.0, 0.0), box.PointAt(0.0, 0.1, 0.0)), new Line(box.PointAt(0.0, 0.9, 0.0), box.PointAt(0.0, 1.0, 0.0)), new Line(box.PointAt(1.0, 0.1, 0.0), box.PointAt(1.0, 0.0, 0.0)), new Line(box.PointAt(1.0, 1.0, 0.0), box.PointAt(1.0, 0.9, 0.0)), new Line(box.PointAt(0.1, 1.0, 0.0), box.PointAt(0.0, 1.0, 0.0)), new Line(box.PointAt(1.0, 1.0, 0.0), box.PointAt(0.9, 1.0, 0.0)), new Line(box.PointAt(0.0, 0.0, 0.0), box.PointAt(0.0, 0.0, 0.1)), new Line(box.PointAt(0.0, 0.0, 0.9), box.PointAt(0.0, 0.0, 1.0)), new Line(box.PointAt(1.0, 0.0, 0.0), box.PointAt(1.0, 0.0, 0.1)), new Line(box.PointAt(1.0, 0.0, 0.9), box.PointAt(1.0, 0.0, 1.0)), new Line(box.PointAt(1.0, 1.0, 0.0), box.PointAt(1.0, 1.0, 0.1)), new Line(box.PointAt(1.0, 1.0, 0.9), box.PointAt(1.0, 1.0, 1.0)), new Line(box.PointAt(0.0, 1.0, 0.0), box.PointAt(0.0, 1.0, 0.1)), new Line(box.PointAt(0.0, 1.0, 0.9), box.PointAt(0.0, 1.0, 1.0)), new Line(box.PointAt(0.0, 0.0, 1.0), box.PointAt(0.1, 0.0, 1.0)), new Line(box.PointAt(0.9, 0.0, 1.0), box.PointAt(1.0, 0.0, 1.0)), new Line(box.PointAt(0.0, 0.0, 1.0), box.PointAt(0.0, 0.1, 1.0)), new Line(box.PointAt(0.0, 0.9, 1.0), box.PointAt(0.0, 1.0, 1.0)), new Line(box.PointAt(1.0, 0.1, 1.0), box.PointAt(1.0, 0.0, 1.0)), new Line(box.PointAt(1.0, 1.0, 1.0), box.PointAt(1.0, 0.9, 1.0)), new Line(box.PointAt(0.1, 1.0, 1.0), box.PointAt(0.0, 1.0, 1.0)), new Line(box.PointAt(1.0, 1.0, 1.0), box.PointAt(0.9, 1.0, 1.0)) }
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

        private static Line[] CreateCornerLines(Box box)
        {
            return (from p in new[] {
                    new Line(box.PointAt(0.0, 0.0, 0.0), box.PointAt(0.1, 0.0, 0.0)), new Line(box.PointAt(0.9, 0.0, 0.0), box.PointAt(1.0, 0.0, 0.0)), new Line(box.PointAt(0.0, 0.0, 0.0), box.PointAt(0.0, 0.1, 0.0)), new Line(box.PointAt(0.0, 0.9, 0.0), box.PointAt(0.0, 1.0, 0.0)), new Line(box.PointAt(1.0, 0.1, 0.0), box.PointAt(1.0, 0.0, 0.0)), new Line(box.PointAt(1.0, 1.0, 0.0), box.PointAt(1.0, 0.9, 0.0)), new Line(box.PointAt(0.1, 1.0, 0.0), box.PointAt(0.0, 1.0, 0.0)), new Line(box.PointAt(1.0, 1.0, 0.0), box.PointAt(0.9, 1.0, 0.0)), new Line(box.PointAt(0.0, 0.0, 0.0), box.PointAt(0.0, 0.0, 0.1)), new Line(box.PointAt(0.0, 0.0, 0.9), box.PointAt(0.0, 0.0, 1.0)), new Line(box.PointAt(1.0, 0.0, 0.0), box.PointAt(1.0, 0.0, 0.1)), new Line(box.PointAt(1.0, 0.0, 0.9), box.PointAt(1.0, 0.0, 1.0)), new Line(box.PointAt(1.0, 1.0, 0.0), box.PointAt(1.0, 1.0, 0.1)), new Line(box.PointAt(1.0, 1.0, 0.9), box.PointAt(1.0, 1.0, 1.0)), new Line(box.PointAt(0.0, 1.0, 0.0), box.PointAt(0.0, 1.0, 0.1)), new Line(box.PointAt(0.0, 1.0, 0.9), box.PointAt(0.0, 1.0, 1.0)), new Line(box.PointAt(0.0, 0.0, 1.0), box.PointAt(0.1, 0.0, 1.0)), new Line(box.PointAt(0.9, 0.0, 1.0), box.PointAt(1.0, 0.0, 1.0)), new Line(box.PointAt(0.0, 0.0, 1.0), box.PointAt(0.0, 0.1, 1.0)), new Line(box.PointAt(0.0, 0.9, 1.0), box.PointAt(0.0, 1.0, 1.0)), new Line(box.PointAt(1.0, 0.1, 1.0), box.PointAt(1.0, 0.0, 1.0)), new Line(box.PointAt(1.0, 1.0, 1.0), box.PointAt(1.0, 0.9, 1.0)), new Line(box.PointAt(0.1, 1.0, 1.0), box.PointAt(0.0, 1.0, 1.0)), new Line(box.PointAt(1.0, 1.0, 1.0), box.PointAt(0.9, 1.0, 1.0)) }
                     where p.Length > 0.00001
                     select p
                    ).ToArray();
        }
    }
}
