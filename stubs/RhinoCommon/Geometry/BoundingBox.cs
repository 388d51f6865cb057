// Stand-in for the host's API (RhinoCommon): BoundingBox (world-axis aligned) and Box (aligned to a plane) of Rhino.Geometry.
using System;
using System.Collections.Generic;
using XForm = Rhino.Geometry.Transform;

namespace Rhino.Geometry
{
    public struct BoundingBox
    {
        public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }
        public Point3d Min { get; set; }
        public Point3d Max { get; set; }

        /// <summary>The empty box: Min (1,0,0) above Max (-1,0,0), so it is invalid.</summary>
        public static BoundingBox Empty => new BoundingBox(new Point3d(1, 0, 0), new Point3d(-1, 0, 0));

        public bool IsValid => Min.IsValid && Max.IsValid && Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;
        public Point3d Center => PointAt(0.5, 0.5, 0.5);
        public Vector3d Diagonal => Max - Min;

        public Point3d PointAt(double tx, double ty, double tz) => new Point3d(
            Min.X + (Max.X - Min.X) * tx, Min.Y + (Max.Y - Min.Y) * ty, Min.Z + (Max.Z - Min.Z) * tz);

        /// <summary>The 8 corners: bottom four counter-clockwise from Min, then the top four.</summary>
        public Point3d[] GetCorners() => new[]
        {
            PointAt(0, 0, 0), PointAt(1, 0, 0), PointAt(1, 1, 0), PointAt(0, 1, 0),
            PointAt(0, 0, 1), PointAt(1, 0, 1), PointAt(1, 1, 1), PointAt(0, 1, 1)
        };

        /// <summary>Becomes the box of the transformed corners.</summary>
        public bool Transform(XForm xform)
        {
            if (!IsValid) return false;
            var box = Empty;
            foreach (var c in GetCorners()) box.Union(xform.Apply(c));
            this = box;
            return IsValid;
        }

        public void Union(BoundingBox other)
        {
            if (!other.IsValid) return;
            if (!IsValid) { this = other; return; }
            Union(other.Min); Union(other.Max);
        }

        internal void Union(Point3d p)
        {
            if (!p.IsValid) return;
            if (!IsValid) { Min = Max = p; return; }
            Min = new Point3d(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y), Math.Min(Min.Z, p.Z));
            Max = new Point3d(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y), Math.Max(Max.Z, p.Z));
        }

        internal static BoundingBox Of(IEnumerable<Point3d> points)
        {
            var box = Empty;
            foreach (var p in points) box.Union(p);
            return box;
        }

        public override string ToString() => Min + " to " + Max;
    }

    public struct Box
    {
        public Box(Plane basePlane, Interval xSize, Interval ySize, Interval zSize) { Plane = basePlane; X = xSize; Y = ySize; Z = zSize; }
        public Plane Plane { get; set; }
        public Interval X { get; set; }
        public Interval Y { get; set; }
        public Interval Z { get; set; }

        public bool IsValid => Plane.IsValid && X.T0 <= X.T1 && Y.T0 <= Y.T1 && Z.T0 <= Z.T1
            && Num.Ok(X.T0) && Num.Ok(X.T1) && Num.Ok(Y.T0) && Num.Ok(Y.T1) && Num.Ok(Z.T0) && Num.Ok(Z.T1);

        public Point3d Center => PointAt(0.5, 0.5, 0.5);

        /// <summary>A point by normalized parameters (0..1) along the three sides.</summary>
        public Point3d PointAt(double x, double y, double z) => Plane.PointAt(X.ParameterAt(x), Y.ParameterAt(y), Z.ParameterAt(z));

        public Point3d[] GetCorners() => new[]
        {
            PointAt(0, 0, 0), PointAt(1, 0, 0), PointAt(1, 1, 0), PointAt(0, 1, 0),
            PointAt(0, 0, 1), PointAt(1, 0, 1), PointAt(1, 1, 1), PointAt(0, 1, 1)
        };

        /// <summary>Grows the box (in its plane) to contain the point.</summary>
        public void Union(Point3d point)
        {
            if (!Plane.IsValid || !point.IsValid) return;
            Plane.RemapToPlaneSpace(point, out Point3d q);
            X = new Interval(Math.Min(X.T0, q.X), Math.Max(X.T1, q.X));
            Y = new Interval(Math.Min(Y.T0, q.Y), Math.Max(Y.T1, q.Y));
            Z = new Interval(Math.Min(Z.T0, q.Z), Math.Max(Z.T1, q.Z));
        }

        /// <summary>Transforms the plane; the sides become the extents of the transformed corners in the new plane.</summary>
        public bool Transform(XForm xform)
        {
            if (!IsValid) return false;
            var corners = GetCorners();
            var plane = Plane;
            if (!plane.Transform(xform)) return false;
            var box = FromPoints(plane, Array.ConvertAll(corners, xform.Apply));
            if (!box.IsValid) return false;
            this = box;
            return true;
        }

        internal static Box FromPoints(Plane plane, IEnumerable<Point3d> points)
        {
            var bb = BoundingBox.Empty;
            foreach (var p in points) { plane.RemapToPlaneSpace(p, out Point3d q); bb.Union(q); }
            if (!bb.IsValid) return default;
            return new Box(plane, new Interval(bb.Min.X, bb.Max.X), new Interval(bb.Min.Y, bb.Max.Y), new Interval(bb.Min.Z, bb.Max.Z));
        }
    }
}
