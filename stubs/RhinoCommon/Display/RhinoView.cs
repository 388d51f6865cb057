// Stand-in for the host's API (RhinoCommon): views and their viewports. A viewport has a construction plane
// and a camera with a parallel projection; its client area is 800 x 600 pixels.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Display
{
    public enum ViewportType { StandardModelingViewport = 0, PageViewMainViewport = 1, DetailViewport = 2 }

    /// <summary>A model view: one viewport, and the record of what the conduits drew at its last redraw.</summary>
    public class RhinoView
    {
        IReadOnlyList<string> lastRedraw = Array.Empty<string>();

        internal RhinoView(RhinoDoc doc, RhinoViewport viewport)
        {
            Document = doc;
            MainViewport = viewport;
            viewport.ParentView = this;
        }

        public RhinoDoc Document { get; }
        public RhinoViewport MainViewport { get; }
        public RhinoViewport ActiveViewport => MainViewport;
        public Guid ActiveViewportID => ActiveViewport.Id;
        public Size Size => ActiveViewport.Bounds.Size;

        /// <summary>The view's client rectangle (the stand-in has no screen, so it starts at 0,0).</summary>
        public Rectangle Bounds => new Rectangle(System.Drawing.Point.Empty, Size);

        /// <summary>Redraws the view, unless the document's redraw is disabled.</summary>
        public void Redraw()
        {
            if (Document.Views.RedrawEnabled) Draw();
        }

        /// <summary>What the conduits drew at the last redraw, one line per draw call.</summary>
        internal IReadOnlyList<string> LastRedraw => lastRedraw;

        internal void Draw() => lastRedraw = DisplayConduit.DrawAll(ActiveViewport).Lines;

        public override string ToString() => MainViewport.Name;
    }

    /// <summary>A layout view. The stand-in has no layouts: none is ever made.</summary>
    public class RhinoPageView : RhinoView
    {
        internal RhinoPageView(RhinoDoc doc, RhinoViewport viewport) : base(doc, viewport) { }
    }

    public class RhinoViewport
    {
        /// <summary>Camera: the point at the centre of the view, the unit viewing direction and the unit up direction.</summary>
        Point3d target;
        Vector3d direction, up;
        /// <summary>The width of the view in world units (the parallel projection's frustum width).</summary>
        double frustumWidth;
        Plane cplane;
        readonly Stack<ViewportInfo> projections = new Stack<ViewportInfo>();

        internal RhinoViewport(string name, Plane constructionPlane, Vector3d cameraDirection, Vector3d cameraUp)
        {
            Name = name;
            cplane = constructionPlane;
            SetCamera(Point3d.Origin, cameraDirection, cameraUp, 80);
        }

        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; internal set; }
        public ViewportType ViewportType => ViewportType.StandardModelingViewport;
        internal RhinoView ParentView { get; set; }

        /// <summary>The client rectangle of the viewport, in pixels.</summary>
        public Rectangle Bounds { get; } = new Rectangle(0, 0, 800, 600);

        public Plane ConstructionPlane() => cplane;
        public void SetConstructionPlane(Plane plane) { cplane = plane; }

        public Vector3d CameraDirection => direction;
        internal Vector3d CameraUp => up;
        internal Point3d CameraTarget => target;
        internal double FrustumWidth => frustumWidth;
        Vector3d CameraX => Cross(direction, up);

        /// <summary>True when the camera looks straight at the construction plane (all projections here are parallel).</summary>
        public bool IsPlanView
        {
            get
            {
                var n = cplane.ZAxis;
                double length = Math.Sqrt(Dot(n, n));
                return length > 0 && Math.Abs(Dot(direction, n)) / length > 1 - 1e-9;
            }
        }

        /// <summary>Pixels per world unit at the point: the same everywhere in a parallel projection.</summary>
        public bool GetWorldToScreenScale(Point3d pointInFrustum, out double pixelsPerUnit)
        {
            pixelsPerUnit = Bounds.Width / frustumWidth;
            return pointInFrustum.IsValid;
        }

        /// <summary>The client pixel where the world point shows: x to the right, y down, the target at the centre.</summary>
        public Point2d WorldToClient(Point3d worldPoint)
        {
            var d = worldPoint - target;
            double scale = Bounds.Width / frustumWidth;
            return new Point2d(Bounds.Left + Bounds.Width / 2.0 + Dot(d, CameraX) * scale, Bounds.Top + Bounds.Height / 2.0 - Dot(d, up) * scale);
        }

        /// <summary>Takes the camera and projection of the saved viewport.</summary>
        public bool SetViewProjection(ViewportInfo projection, bool updateTargetLocation)
        {
            if (projection == null) return false;
            SetCamera(updateTargetLocation ? projection.Target : target, projection.Direction, projection.Up, projection.FrustumWidth);
            return true;
        }

        /// <summary>Saves the current projection on the viewport's view-undo stack.</summary>
        public bool PushViewProjection()
        {
            projections.Push(new ViewportInfo(this));
            return true;
        }

        void SetCamera(Point3d cameraTarget, Vector3d cameraDirection, Vector3d cameraUp, double width)
        {
            target = cameraTarget;
            direction = Unit(cameraDirection);
            up = Unit(cameraUp - direction * Dot(cameraUp, direction));
            frustumWidth = width;
        }

        static double Dot(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        static Vector3d Cross(Vector3d a, Vector3d b) => new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        static Vector3d Unit(Vector3d v) { double l = Math.Sqrt(Dot(v, v)); return new Vector3d(v.X / l, v.Y / l, v.Z / l); }

        public override string ToString() => Name;
    }
}
