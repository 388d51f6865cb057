using System;
using System.Drawing;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace AlnoNor
{
    internal static class CPlane_Extension
    {
        public static void VisualizeCPlane(DisplayPipeline display, RhinoViewport viewport, Plane plane)
        {
            if (!viewport.GetWorldToScreenScale(plane.Origin, out double pixelsPerUnit))
                return;

            double spacing = 10d;
            if (spacing * pixelsPerUnit < 20d)
                spacing = 20d / pixelsPerUnit;
            spacing *= 0.2;

            for (int row = -5; row <= 5; row++)
            {
                var lineStart = plane.PointAt(-5d * spacing, row * spacing);
                var lineEnd = plane.PointAt(5d * spacing, row * spacing);
                if (row == 0)
                {
                    var origin = plane.Origin;
                    var arrowTip = plane.PointAt(5.5 * spacing, row * spacing);
                    var arrowLeft = plane.PointAt(5d * spacing, (row - 0.25) * spacing);
                    var arrowRight = plane.PointAt(5d * spacing, (row + 0.25) * spacing);
                    display.DrawLine(lineStart, origin, Color.Gray);
                    display.DrawLine(origin, lineEnd, Color.DarkRed, 3);
                    display.DrawPolygon(new[] { arrowLeft, arrowTip, arrowRight }, Color.DarkRed, true);
                }
                else
                {
                    display.DrawLine(lineStart, lineEnd, Color.Gray);
                }
            }

            for (int column = -5; column <= 5; column++)
            {
                var lineStart = plane.PointAt(column * spacing, -5d * spacing);
                var lineEnd = plane.PointAt(column * spacing, 5d * spacing);
                if (column == 0)
                {
                    var origin = plane.Origin;
                    var arrowTip = plane.PointAt(column * spacing, 5.5 * spacing);
                    var arrowLeft = plane.PointAt((column - 0.25) * spacing, 5d * spacing);
                    var arrowRight = plane.PointAt((column + 0.25) * spacing, 5d * spacing);
                    display.DrawLine(lineStart, origin, Color.Gray);
                    display.DrawLine(origin, lineEnd, Color.DarkGreen, 3);
                    display.DrawPolygon(new[] { arrowLeft, arrowTip, arrowRight }, Color.DarkGreen, true);
                }
                else
                {
                    display.DrawLine(lineStart, lineEnd, Color.Gray);
                }
            }
        }

        public static Plane RotateCenterZ(this Plane cplane, Vector3d newXaxis)
        {
            var originZAxis = cplane.ZAxis;
            var newYAxis = Vector3d.CrossProduct(newXaxis, originZAxis);
            var newZAxis = Vector3d.CrossProduct(newYAxis, newXaxis);

            newYAxis.Unitize();
            newXaxis.Unitize();
            newZAxis.Unitize();

            if (cplane.XAxis.IsParallelTo(newYAxis, Math.PI / 2) < 0)
            {
                cplane.XAxis = -newYAxis;
                cplane.YAxis = newXaxis;
                cplane.ZAxis = -newZAxis;
            }
            else
            {
                cplane.XAxis = newYAxis;
                cplane.YAxis = newXaxis;
                cplane.ZAxis = newZAxis;
            }
            return cplane;
        }
        public static Plane RotateCenterZ(this Plane xyPlane, Point3d ptAt)
        {
            var xAxis = ptAt - xyPlane.Origin;
            if (xAxis.IsZero) return xyPlane;
            return xyPlane.RotateCenterZ(xAxis);
        }
        public static Plane RotateCenterX(this Plane xyPlane, Point3d ptAt)
        {
            var rotateAxis = ptAt - xyPlane.Origin;
            if (rotateAxis.IsZero) return xyPlane;

            var rotation = Transform.Rotation(xyPlane.XAxis, rotateAxis, xyPlane.Origin);

            xyPlane.Transform(rotation);
            return xyPlane;
        }
    }

    internal static class WorkPlanePicker
    {
        public static Plane PickWorkPlane()
        {
            var pickedPlane = Plane.Unset;

            using (var getCPlane = new GetCPlane())
            {
                switch (getCPlane.Get())
                {
                    #region 查询最接近的平面
                    case GetResult.Option:
                        {
                            var optionEnglishName = getCPlane.Option().EnglishName;
                            if (optionEnglishName == NewEnglish.VisualizeWorldXY)
                                return Plane.WorldXY;
                            if (optionEnglishName == NewEnglish.VisualizeWorldZX)
                                return Plane.WorldZX;
                            if (optionEnglishName == NewEnglish.VisualizeWorldYZ)
                                return Plane.WorldYZ;
                        }
                        break;
                    #endregion
                    #region 指定点
                    case GetResult.Point:
                        {
                            pickedPlane = getCPlane.CurrentPlane.IsValid ? getCPlane.CurrentPlane : RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.ConstructionPlane();
                            pickedPlane.Origin = getCPlane.Point();
                            break;
                        }
                    #endregion
                    default:
                        return Plane.Unset;
                }
            }

            var current = pickedPlane;

            using (var getRotation = new GetRotation(pickedPlane))
            {
                switch (getRotation.Get())
                {
                    #region 查询最接近的平面
                    case GetResult.Option:
                        {
                            var optionEnglishName = getRotation.Option().EnglishName;

                            if (optionEnglishName == NewEnglish.VisualizeCurrent)
                                return pickedPlane;
                            if (optionEnglishName == NewEnglish.RotateWorldXY)
                                return new Plane(pickedPlane.Origin, Vector3d.XAxis, Vector3d.YAxis);
                            if (optionEnglishName == NewEnglish.RotateWorldYZ)
                                return new Plane(pickedPlane.Origin, Vector3d.YAxis, Vector3d.ZAxis);
                            if (optionEnglishName == NewEnglish.RotateWorldZX)
                                return new Plane(pickedPlane.Origin, Vector3d.ZAxis, Vector3d.XAxis);
                        }
                        break;
                    #endregion
                    #region 指定点
                    case GetResult.Point:
                        {
                            current = pickedPlane.RotateCenterX(getRotation.Point());
                            break;
                        }
                    #endregion
                    default:
                        return Plane.Unset;
                }
            }

            using (var getReverse = new GetReverse(current))
            {
                switch (getReverse.Get())
                {
                    case GetResult.Option:
                        break;
                    #region 指定点
                    case GetResult.Point:
                        {
                            current = current.RotateCenterZ(getReverse.Point());
                            break;
                        }
                    #endregion
                    default:
                        return Plane.Unset;
                }
            }
            return current;
        }
    }

    internal class GetRotation : GetPoint
    {
        private Plane startPlane;
        private Plane _plane;

        public Plane CurrentPlane => _plane;

        #region 构造函数
        public GetRotation(Plane plane)
        {
            startPlane = Plane.Unset;
            _plane = Plane.Unset;
            startPlane = plane;
            _plane = plane;
            SetCommandPrompt(NewEnglish.NewRotatePlane);
            MouseMove += Capture_OnMouseMove;
            DynamicDraw += Capture_OnDynamicDraw;
            SetBasePoint(plane.Origin, false);
            AddOption(NewEnglish.VisualizeCurrent);
            AddOption(NewEnglish.RotateWorldXY);
            AddOption(NewEnglish.RotateWorldYZ);
            AddOption(NewEnglish.RotateWorldZX);
        }

        private void Capture_OnMouseMove(object sender, GetPointMouseEventArgs e)
        {
            _plane = startPlane.RotateCenterX(e.Point);
        }

        private void Capture_OnDynamicDraw(object sender, GetPointDrawEventArgs e)
        {
            if (_plane.IsValid)
                CPlane_Extension.VisualizeCPlane(e.Display, e.Viewport, _plane);
        }
        #endregion
    }

    internal class GetReverse : GetPoint
    {
        private Plane startPlane;
        private Plane _plane;

        #region 构造函数
        public Plane CurrentPlane => _plane;

        public GetReverse(Plane plane)
        {
            startPlane = Plane.Unset;
            _plane = Plane.Unset;
            startPlane = plane;
            _plane = plane;
            SetCommandPrompt(NewEnglish.ReversePlane);
            MouseMove += Capture_OnMouseMove;
            DynamicDraw += Capture_OnDynamicDraw;
            SetBasePoint(plane.Origin, false);
            Constrain(new Plane(plane.Origin, plane.XAxis), false);
        }

        private void Capture_OnMouseMove(object sender, GetPointMouseEventArgs e)
        {
            _plane = startPlane.RotateCenterZ(e.Point);
        }

        private void Capture_OnDynamicDraw(object sender, GetPointDrawEventArgs e)
        {
            if (_plane.IsValid)
                CPlane_Extension.VisualizeCPlane(e.Display, e.Viewport, _plane);
        }
        #endregion
    }

    internal class GetCPlane : GetPoint
    {
        private Plane plane;

        public Plane CurrentPlane => plane;

        #region 构造函数
        public GetCPlane()
        {

            plane = Plane.Unset;

            SetCommandPrompt(NewEnglish.SelectCPlane);
            MouseMove += Capture_OnMouseMove;
            DynamicDraw += Capture_OnDynamicDraw;

            AddOption(NewEnglish.VisualizeWorldXY);
            AddOption(NewEnglish.VisualizeWorldYZ);
            AddOption(NewEnglish.VisualizeWorldZX);
        }

        private void Capture_OnMouseMove(object sender, GetPointMouseEventArgs e)
        {
            plane = e.Viewport.ConstructionPlane();
            plane.Origin = e.Point;
        }

        private void Capture_OnDynamicDraw(object sender, GetPointDrawEventArgs e)
        {
            if (plane.IsValid)
                CPlane_Extension.VisualizeCPlane(e.Display, e.Viewport, plane);
        }
        #endregion
    }

}
