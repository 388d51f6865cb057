using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace AlnoNor
{
    internal class TransformGizmo : IDisposable
    {
        private Line xAxisLine;

        private Line yAxisLine;

        private Line zAxisLine;

        private Plane plane;

        private readonly double xScale;

        private readonly double yScale;

        private readonly double zScale;

        private readonly bool inactive;

        private Mesh planeMesh;

        private readonly DisplayMaterial activeMaterial = new DisplayMaterial(Color.Blue, 0.5);

        private readonly DisplayMaterial inactiveMaterial = new DisplayMaterial(Color.Gray, 0.5);

        public TransformGizmo(Transform transform, bool inactive = false)
        {
            this.inactive = inactive;
            plane = Plane.WorldXY;
            xAxisLine = new Line(plane.Origin, plane.XAxis + plane.Origin);
            yAxisLine = new Line(plane.Origin, plane.YAxis + plane.Origin);
            zAxisLine = new Line(plane.Origin, plane.ZAxis + plane.Origin);
            xAxisLine.Transform(transform);
            yAxisLine.Transform(transform);
            zAxisLine.Transform(transform);
            plane.Transform(transform);
            double xLength = xAxisLine.Length;
            double yLength = yAxisLine.Length;
            double zLength = zAxisLine.Length;
            xScale = xLength;
            yScale = yLength;
            zScale = zLength;
            double average = (xLength + yLength + zLength) / 3.0;
            if (average > 0.0)
            {
                double factor = 1.0 / average;
                Vector3d xDirection = xAxisLine.Direction;
                xDirection.Unitize();
                Vector3d yDirection = yAxisLine.Direction;
                yDirection.Unitize();
                Vector3d zDirection = zAxisLine.Direction;
                zDirection.Unitize();
                xAxisLine.To = xAxisLine.From + xDirection * Math.Sqrt(xLength * factor);
                yAxisLine.To = yAxisLine.From + yDirection * Math.Sqrt(yLength * factor);
                zAxisLine.To = zAxisLine.From + zDirection * Math.Sqrt(zLength * factor);
            }
            BuildPlaneMesh();
            if (xLength == 0.0)
            {
                xAxisLine = Line.Unset;
            }
            if (yLength == 0.0)
            {
                yAxisLine = Line.Unset;
            }
            if (zLength == 0.0)
            {
                zAxisLine = Line.Unset;
            }
        }

        private void BuildPlaneMesh()
        {
            Point3d origin = plane.Origin;
            Vector3d xDirection = xAxisLine.Direction;
            Vector3d yDirection = yAxisLine.Direction;
            xDirection.Unitize();
            yDirection.Unitize();
            Point3d xCorner = origin + xDirection;
            Point3d farCorner = origin + xDirection + yDirection;
            Point3d yCorner = origin + yDirection;
            planeMesh = new Mesh();
            planeMesh.Vertices.Add(origin);
            planeMesh.Vertices.Add(xCorner);
            planeMesh.Vertices.Add(farCorner);
            planeMesh.Vertices.Add(yCorner);
            planeMesh.Faces.AddFace(0, 1, 2, 3);
            planeMesh.RebuildNormals();
        }

        private string FormatScale(double value)
        {
            if (value < 0.001 || value > 1000.0)
            {
                return string.Format(Strings.ScaleFormat(), value);
            }
            return Math.Round(value, 2).ToString();
        }

        public void Draw(DrawEventArgs e)
        {
            double size = 40f * e.Display.DpiScale;
            if (e.Display.Viewport.GetWorldToScreenScale(plane.Origin, out double pixelsPerUnit))
            {
                size /= pixelsPerUnit;
            }
            Vector3d cameraDirection = e.Display.Viewport.CameraDirection;
            Mesh mesh = planeMesh.DuplicateMesh();
            mesh.Transform(Transform.Scale(xAxisLine.From, size * 0.4));
            e.Display.DrawMeshShaded(mesh, inactive ? inactiveMaterial : activeMaterial);
            mesh.Dispose();
            if (xAxisLine.IsValid && cameraDirection.IsParallelTo(xAxisLine.Direction, 0.001) == 0)
            {
                Line arrow = new Line(xAxisLine.From, xAxisLine.Direction * size + xAxisLine.From);
                if (xScale != 1.0)
                {
                    Plane textPlane = new Plane(arrow.To, xAxisLine.Direction, yAxisLine.Direction);
                    e.Display.Draw3dText(FormatScale(xScale), Color.White, textPlane, size / 4.0, Strings.ScaleTextFont());
                }
                e.Display.DrawArrow(arrow, inactive ? Color.Gray : Color.Red, 12.0, 0.0);
            }
            if (yAxisLine.IsValid && cameraDirection.IsParallelTo(yAxisLine.Direction, 0.001) == 0)
            {
                Line arrow = new Line(yAxisLine.From, yAxisLine.Direction * size + yAxisLine.From);
                if (yScale != 1.0)
                {
                    Plane textPlane = new Plane(arrow.To, yAxisLine.Direction, zAxisLine.Direction);
                    e.Display.Draw3dText(FormatScale(yScale), Color.White, textPlane, size / 4.0, Strings.ScaleTextFont());
                }
                e.Display.DrawArrow(arrow, inactive ? Color.Gray : Color.Green, 12.0, 0.0);
            }
            if (zAxisLine.IsValid && cameraDirection.IsParallelTo(zAxisLine.Direction, 0.001) == 0)
            {
                Line arrow = new Line(zAxisLine.From, zAxisLine.Direction * size + zAxisLine.From);
                if (zScale != 1.0)
                {
                    Plane textPlane = new Plane(arrow.To, zAxisLine.Direction, yAxisLine.Direction);
                    e.Display.Draw3dText(FormatScale(zScale), Color.White, textPlane, size / 4.0, Strings.ScaleTextFont());
                }
                e.Display.DrawArrow(arrow, inactive ? Color.Gray : Color.Blue, 12.0, 0.0);
            }
        }

        public void Dispose()
        {
            activeMaterial?.Dispose();
            planeMesh?.Dispose();
            inactiveMaterial?.Dispose();
        }
    }
}
