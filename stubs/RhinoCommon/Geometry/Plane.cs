// Stand-in for the host's API (RhinoCommon): Plane (an orthonormal frame) and Rectangle3d of Rhino.Geometry.
using System;
using System.Collections.Generic;
using System.Linq;
using XForm = Rhino.Geometry.Transform;

namespace Rhino.Geometry
{
    public struct Plane
    {
        /// <summary>Orthonormalises: X along xDirection, Z = X × yDirection, Y = Z × X.</summary>
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            Origin = origin;
            Vector3d x = xDirection.Unit(), z = Vector3d.CrossProduct(x, yDirection).Unit();
            if (x.IsZero || z.IsZero) { XAxis = YAxis = ZAxis = default; return; }
            XAxis = x; ZAxis = z; YAxis = Vector3d.CrossProduct(z, x);
        }

        public Plane(Point3d origin, Point3d xPoint, Point3d yPoint) : this(origin, xPoint - origin, yPoint - origin) { }

        /// <summary>A plane through origin with the given normal; its X-axis is picked perpendicular to the normal (WorldXY axes for +Z).</summary>
        public Plane(Point3d origin, Vector3d normal)
        {
            Origin = origin;
            Vector3d z = normal.Unit();
            if (z.IsZero) { XAxis = YAxis = ZAxis = default; return; }
            Vector3d reference = Math.Abs(z.Y) < 0.9 ? Vector3d.YAxis : Vector3d.ZAxis;
            XAxis = Vector3d.CrossProduct(reference, z).Unit();
            ZAxis = z;
            YAxis = Vector3d.CrossProduct(z, XAxis);
        }

        internal static Plane Raw(Point3d o, Vector3d x, Vector3d y, Vector3d z) => new Plane { Origin = o, XAxis = x, YAxis = y, ZAxis = z };

        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; }
        public Vector3d YAxis { get; set; }
        public Vector3d ZAxis { get; set; }
        public Vector3d Normal => ZAxis;

        public static Plane WorldXY => Raw(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
        public static Plane WorldYZ => Raw(Point3d.Origin, Vector3d.YAxis, Vector3d.ZAxis, Vector3d.XAxis);
        public static Plane WorldZX => Raw(Point3d.Origin, Vector3d.ZAxis, Vector3d.XAxis, Vector3d.YAxis);
        public static Plane Unset => Raw(Point3d.Unset, Vector3d.Unset, Vector3d.Unset, Vector3d.Unset);

        /// <summary>Valid origin and a right-handed orthonormal frame.</summary>
        public bool IsValid
        {
            get
            {
                if (!Origin.IsValid || !XAxis.IsValid || !YAxis.IsValid || !ZAxis.IsValid) return false;
                const double tol = 1e-6;
                if (Math.Abs(XAxis.Length - 1) > tol || Math.Abs(YAxis.Length - 1) > tol || Math.Abs(ZAxis.Length - 1) > tol) return false;
                if (Math.Abs(Vector3d.Dot(XAxis, YAxis)) > tol || Math.Abs(Vector3d.Dot(YAxis, ZAxis)) > tol || Math.Abs(Vector3d.Dot(ZAxis, XAxis)) > tol) return false;
                return Vector3d.Dot(Vector3d.CrossProduct(XAxis, YAxis), ZAxis) > 0;
            }
        }

        /// <summary>Transforms origin and axis tips, then re-orthonormalises.</summary>
        public bool Transform(XForm xform)
        {
            if (!IsValid || !xform.IsValid) return false;
            Point3d o = xform.Apply(Origin);
            var p = new Plane(o, xform.Apply(Origin + XAxis) - o, xform.Apply(Origin + YAxis) - o);
            if (!p.IsValid) return false;
            this = p;
            return true;
        }

        /// <summary>Rotates the axes about an axis through the origin.</summary>
        public bool Rotate(double angle, Vector3d axis)
        {
            if (axis.IsZero || !IsValid) return false;
            var r = XForm.RotationAbout(angle, axis, Origin);
            XAxis = r.ApplyVector(XAxis); YAxis = r.ApplyVector(YAxis); ZAxis = r.ApplyVector(ZAxis);
            return true;
        }

        public Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;
        public Point3d PointAt(double u, double v, double w) => Origin + XAxis * u + YAxis * v + ZAxis * w;

        /// <summary>Coordinates of a world point in this plane's frame.</summary>
        public bool RemapToPlaneSpace(Point3d ptSample, out Point3d ptPlane)
        {
            Vector3d d = ptSample - Origin;
            ptPlane = new Point3d(Vector3d.Dot(d, XAxis), Vector3d.Dot(d, YAxis), Vector3d.Dot(d, ZAxis));
            return true;
        }

        public Point3d ClosestPoint(Point3d testPoint) => testPoint - ZAxis * Vector3d.Dot(testPoint - Origin, ZAxis);

        internal double DistanceTo(Point3d p) => Vector3d.Dot(p - Origin, ZAxis);

        /// <summary>Least-squares plane: the normal is the eigenvector of the smallest eigenvalue of the points' covariance.</summary>
        public static PlaneFitResult FitPlaneToPoints(IEnumerable<Point3d> points, out Plane plane)
        {
            plane = Unset;
            var pts = points?.ToList() ?? new List<Point3d>();
            if (pts.Count < 2) return PlaneFitResult.Failure;
            double cx = pts.Average(p => p.X), cy = pts.Average(p => p.Y), cz = pts.Average(p => p.Z);
            var a = new double[3, 3];
            foreach (var p in pts)
            {
                double[] d = { p.X - cx, p.Y - cy, p.Z - cz };
                for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) a[i, j] += d[i] * d[j];
            }
            Kernel.Eigen(a, out double[] w, out Vector3d[] v); // ascending
            if (!(w[2] > 1e-24)) return PlaneFitResult.Failure;
            Vector3d z = v[0], x = v[2];
            Vector3d newell = Kernel.Newell(pts);
            if (Vector3d.Dot(newell, z) < 0) z = -z;
            plane = Raw(new Point3d(cx, cy, cz), x, Vector3d.CrossProduct(z, x), z);
            return w[1] <= 1e-12 * w[2] ? PlaneFitResult.Inconclusive : PlaneFitResult.Success;
        }
    }

    public struct Rectangle3d
    {
        readonly Plane plane;
        readonly Interval x, y;
        public Rectangle3d(Plane plane, Interval x, Interval y) { this.plane = plane; this.x = x; this.y = y; }

        /// <summary>The closed degree-1 curve through the four corners.</summary>
        public NurbsCurve ToNurbsCurve() => new NurbsCurve(1, new[]
        {
            plane.PointAt(x.T0, y.T0), plane.PointAt(x.T1, y.T0), plane.PointAt(x.T1, y.T1), plane.PointAt(x.T0, y.T1), plane.PointAt(x.T0, y.T0)
        }, null);
    }
}
