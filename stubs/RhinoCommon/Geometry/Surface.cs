// Stand-in for the host's API (RhinoCommon): Surface, PlaneSurface (a planar rectangular patch) and Extrusion (profile polyline along a path line).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using XForm = Rhino.Geometry.Transform;

namespace Rhino.Geometry
{
    public abstract class Surface : GeometryBase
    {
        public override ObjectType ObjectType => ObjectType.Surface;
        public abstract Brep ToBrep();
        public virtual bool IsSolid => false;
        public abstract bool IsClosed(int direction);
        public abstract Interval Domain(int direction);
        public abstract Point3d PointAt(double u, double v);
        public abstract bool IsPlanar();
        public abstract bool FrameAt(double u, double v, out Plane frame);
    }

    /// <summary>The part of a plane over an interval of its X and of its Y coordinates; (u,v) are those coordinates.</summary>
    public class PlaneSurface : Surface
    {
        public PlaneSurface(Plane plane, Interval xExtents, Interval yExtents) { Plane = plane; Width = xExtents; Height = yExtents; }
        internal Plane Plane { get; private set; }
        internal Interval Width { get; private set; }
        internal Interval Height { get; private set; }

        public override bool IsValid => Plane.IsValid && Width.Length != 0 && Height.Length != 0;
        public override GeometryBase Duplicate() => new PlaneSurface(Plane, Width, Height);

        /// <summary>Maps the plane's origin and axis tips; the extents scale with the mapped axes.</summary>
        public override bool Transform(XForm xform)
        {
            Point3d o = xform.Apply(Plane.Origin);
            Vector3d x = xform.Apply(Plane.Origin + Plane.XAxis) - o, y = xform.Apply(Plane.Origin + Plane.YAxis) - o;
            var p = new Plane(o, x, y);
            if (!p.IsValid) return false;
            double sx = x.Length, sy = Vector3d.Dot(y, p.YAxis);
            Plane = p;
            Width = new Interval(Width.T0 * sx, Width.T1 * sx);
            Height = new Interval(Height.T0 * sy, Height.T1 * sy);
            return true;
        }

        internal Point3d[] Corners() => new[]
        {
            Plane.PointAt(Width.T0, Height.T0), Plane.PointAt(Width.T1, Height.T0), Plane.PointAt(Width.T1, Height.T1), Plane.PointAt(Width.T0, Height.T1)
        };

        internal override IEnumerable<Point3d> BoxPoints() => Corners();
        public override Brep ToBrep() => new Brep(new[] { Corners() });
        public override bool IsClosed(int direction) => false;
        public override Interval Domain(int direction) => direction == 0 ? Width : Height;
        public override Point3d PointAt(double u, double v) => Plane.PointAt(u, v);
        public override bool IsPlanar() => true;
        public override bool FrameAt(double u, double v, out Plane frame)
        {
            frame = Plane;
            frame.Origin = Plane.PointAt(u, v);
            return frame.IsValid;
        }
        public override string ToString() => "Plane surface";
    }

    /// <summary>A profile polyline (at the path start) swept along a straight path; u runs along the profile segments, v along the path length.</summary>
    public class Extrusion : Surface
    {
        internal readonly List<Point3d> Profile;
        internal Line Path;
        internal bool Capped;

        internal Extrusion(IEnumerable<Point3d> profile, Line path, bool capped) { Profile = profile.ToList(); Path = path; Capped = capped; }

        public override ObjectType ObjectType => ObjectType.Extrusion;
        bool ProfileClosed => Profile.Count >= 4 && Kernel.Same(Profile[0], Profile[Profile.Count - 1]);
        Vector3d Offset => Path.To - Path.From;

        public int CapCount => Capped && ProfileClosed ? 2 : 0;
        public override bool IsSolid => CapCount == 2;
        public LineCurve PathLineCurve() => new LineCurve(Path.From, Path.To);

        public override bool IsValid => Profile.Count >= 2 && Path.IsValid;
        public override GeometryBase Duplicate() => new Extrusion(Profile, Path, Capped);
        public override bool Transform(XForm xform)
        {
            for (int i = 0; i < Profile.Count; i++) Profile[i] = xform.Apply(Profile[i]);
            var path = Path;
            path.Transform(xform);
            Path = path;
            return true;
        }

        internal override IEnumerable<Point3d> BoxPoints() => Profile.Concat(Profile.Select(p => p + Offset)).ToList();

        public override Brep ToBrep()
        {
            var brep = new Brep();
            Vector3d d = Offset;
            for (int i = 0; i + 1 < Profile.Count; i++)
                brep.AddFace(new[] { Profile[i], Profile[i + 1], Profile[i + 1] + d, Profile[i] + d });
            if (CapCount == 2)
            {
                var cap = Kernel.Open(Profile);
                brep.AddFace(Enumerable.Reverse(cap));
                brep.AddFace(cap.Select(p => p + d));
            }
            if (brep.IsSolid && Kernel.Volume(brep.Triangles()) < 0) brep.Flip();
            return brep;
        }

        public override bool IsClosed(int direction) => direction == 0 && ProfileClosed;
        public override Interval Domain(int direction) => direction == 0 ? new Interval(0, Math.Max(0, Profile.Count - 1)) : new Interval(0, Path.Length);

        public override Point3d PointAt(double u, double v)
        {
            var profile = new PolylineCurve(Profile);
            double len = Path.Length;
            return profile.PointAt(u) + (len > 0 ? Offset * (v / len) : default);
        }

        /// <summary>Planar when the profile and its moved copy lie in one plane.</summary>
        public override bool IsPlanar()
        {
            var pts = BoxPoints().ToList();
            return Kernel.PlanarDeviation(pts) <= 1e-10 * (1 + BoundingBox.Of(pts).Diagonal.Length);
        }

        public override bool FrameAt(double u, double v, out Plane frame)
        {
            frame = new Plane(PointAt(u, v), new PolylineCurve(Profile).TangentAt(u), Offset);
            return frame.IsValid;
        }

        public override string ToString() => "Extrusion (" + (CapCount == 2 ? "capped" : "uncapped") + ")";
    }
}
