// Stand-in for the host's API (RhinoCommon): curves of Rhino.Geometry (every curve is the polyline through its points) and NurbsCurvePointList.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry.Collections;
using XForm = Rhino.Geometry.Transform;

namespace Rhino.Geometry
{
    /// <summary>A curve, evaluated as the polyline through its points P. The domain maps linearly onto the segments:
    /// for the default domain [0, segments], parameter i is vertex i.</summary>
    public abstract class Curve : GeometryBase
    {
        internal abstract List<Point3d> P { get; }
        /// <summary>A new curve of the same kind through other points.</summary>
        internal abstract Curve Make(List<Point3d> points);
        internal virtual void AppendPoint(Point3d p) => P.Add(p);
        internal int Segments => Math.Max(0, P.Count - 1);

        public override ObjectType ObjectType => ObjectType.Curve;
        public override bool IsValid => P.Count >= 2 && P.All(p => p.IsValid) && GetLength() > 0;
        public override GeometryBase Duplicate() => Make(new List<Point3d>(P));
        public override bool Transform(XForm xform)
        {
            for (int i = 0; i < P.Count; i++) P[i] = xform.Apply(P[i]);
            return true;
        }
        internal override IEnumerable<Point3d> BoxPoints() => P;

        public virtual Interval Domain => new Interval(0, Segments);
        public Point3d PointAtStart => P.Count > 0 ? P[0] : Point3d.Unset;
        public Point3d PointAtEnd => P.Count > 0 ? P[P.Count - 1] : Point3d.Unset;
        public bool IsClosed => P.Count >= 4 && Kernel.Same(P[0], P[P.Count - 1]);

        /// <summary>Segment-space parameter (i + s) of a domain parameter.</summary>
        internal double ToSeg(double t)
        {
            var d = Domain;
            return d.Length == 0 ? 0 : Math.Max(0, Math.Min(Segments, (t - d.T0) / d.Length * Segments));
        }
        internal double FromSeg(double s) => Segments == 0 ? Domain.T0 : Domain.ParameterAt(s / Segments);
        int SegIndex(double s) => Math.Max(0, Math.Min(Segments - 1, (int)Math.Floor(s)));

        public Point3d PointAt(double t)
        {
            if (P.Count == 0) return Point3d.Unset;
            if (P.Count == 1) return P[0];
            double s = ToSeg(t);
            int i = SegIndex(s);
            return Point3d.Lerp(P[i], P[i + 1], s - i);
        }

        /// <summary>Unit direction of the segment holding t (the next non-degenerate one, else the previous).</summary>
        public Vector3d TangentAt(double t) => SegTangent(SegIndex(ToSeg(t)));

        internal Vector3d SegTangent(int i)
        {
            for (int k = i; k < Segments; k++) { var d = (P[k + 1] - P[k]).Unit(); if (!d.IsZero) return d; }
            for (int k = i - 1; k >= 0; k--) { var d = (P[k + 1] - P[k]).Unit(); if (!d.IsZero) return d; }
            return default;
        }

        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            t = Domain.T0;
            if (P.Count == 0) return false;
            t = FromSeg(Kernel.ClosestParameter(P, testPoint));
            return true;
        }

        /// <summary>A frame whose Z-axis is the tangent, carried along the curve by minimal rotations from the start frame.</summary>
        public bool PerpendicularFrameAt(double t, out Plane plane)
        {
            plane = Plane.Unset;
            if (P.Count < 2) return false;
            int last = SegIndex(ToSeg(t));
            Vector3d tan = SegTangent(0);
            if (tan.IsZero) return false;
            var frame = new Plane(P[0], tan);
            for (int i = 1; i <= last; i++)
            {
                Vector3d next = SegTangent(i);
                var r = XForm.Rotation(tan, next, Point3d.Origin);
                frame = Plane.Raw(frame.Origin, r.ApplyVector(frame.XAxis), r.ApplyVector(frame.YAxis), r.ApplyVector(frame.ZAxis));
                tan = next;
            }
            frame.Origin = PointAt(t);
            plane = frame;
            return plane.IsValid;
        }

        public virtual bool TryGetPolyline(out Polyline polyline) { polyline = new Polyline(P); return true; }
        public bool TryGetCircle(out Circle circle) { circle = default; return false; }
        public bool TryGetArc(out Arc arc) { arc = default; return false; }

        public virtual NurbsCurve ToNurbsCurve() => new NurbsCurve(1, P, null);

        /// <summary>The polyline through the curve's points (exact in this kernel); segments longer than maximumLength (when above 0) are split evenly.</summary>
        public PolylineCurve ToPolyline(double tolerance, double angleTolerance, double minimumLength, double maximumLength)
        {
            if (P.Count < 2) return null;
            var pts = new List<Point3d> { P[0] };
            for (int i = 1; i < P.Count; i++)
            {
                double len = P[i - 1].DistanceTo(P[i]);
                int n = maximumLength > 0 ? Math.Max(1, (int)Math.Ceiling(len / maximumLength - 1e-9)) : 1;
                for (int k = 1; k <= n; k++) pts.Add(k == n ? P[i] : Point3d.Lerp(P[i - 1], P[i], (double)k / n));
            }
            return new PolylineCurve(pts);
        }

        public bool IsPlanar() => IsPlanar(1e-10 * (1 + GetBoundingBox(true).Diagonal.Length));
        public bool IsPlanar(double tolerance) => Kernel.PlanarDeviation(P) <= tolerance;

        public double GetLength() => new Polyline(P).Length;
        public double GetLength(double fractionalTolerance) => GetLength();

        /// <summary>Extends the end segments along their own direction (curves here are polylines, so every style is a straight extension).</summary>
        public Curve Extend(CurveEnd side, double length, CurveExtensionStyle style)
        {
            if (IsClosed || P.Count < 2 || side == CurveEnd.None) return null;
            var pts = new List<Point3d>(P);
            if (side == CurveEnd.Start || side == CurveEnd.Both)
            {
                Vector3d d = SegTangent(0);
                if (d.IsZero) return null;
                pts[0] = pts[0] - d * length;
            }
            if (side == CurveEnd.End || side == CurveEnd.Both)
            {
                Vector3d d = SegTangent(Segments - 1);
                if (d.IsZero) return null;
                pts[pts.Count - 1] = pts[pts.Count - 1] + d * length;
            }
            return Make(pts);
        }

        /// <summary>Closes the curve: an end within tolerance is moved onto the start; with tolerance 0 a closing segment is added.</summary>
        public bool MakeClosed(double tolerance)
        {
            if (IsClosed) return true;
            if (P.Count < 3) return false;
            double gap = P[0].DistanceTo(P[P.Count - 1]);
            if (P.Count >= 4 && gap <= Math.Max(tolerance, 1e-12)) P[P.Count - 1] = P[0];
            else if (tolerance <= 0) AppendPoint(P[0]);
            else return false;
            return IsClosed;
        }

        /// <summary>Point in closed planar region, tested in the plane's 2-D coordinates by crossing parity.</summary>
        public PointContainment Contains(Point3d testPoint, Plane plane, double tolerance)
        {
            if (!IsClosed || !plane.IsValid) return PointContainment.Unset;
            plane.RemapToPlaneSpace(testPoint, out Point3d q);
            var uv = P.Select(p => { plane.RemapToPlaneSpace(p, out Point3d r); return new Point3d(r.X, r.Y, 0); }).ToList();
            var t = new Point3d(q.X, q.Y, 0);
            bool inside = false;
            for (int i = 0; i + 1 < uv.Count; i++)
            {
                Point3d a = uv[i], b = uv[i + 1];
                if (Kernel.SegDist(t, a, b) <= tolerance) return PointContainment.Coincident;
                if ((a.Y > t.Y) != (b.Y > t.Y) && t.X < a.X + (t.Y - a.Y) * (b.X - a.X) / (b.Y - a.Y)) inside = !inside;
            }
            return inside ? PointContainment.Inside : PointContainment.Outside;
        }
    }

    public class LineCurve : Curve
    {
        readonly List<Point3d> pts;
        public LineCurve(Point3d from, Point3d to) { pts = new List<Point3d> { from, to }; }
        internal override List<Point3d> P => pts;
        internal override Curve Make(List<Point3d> points) => new LineCurve(points[0], points[points.Count - 1]);
        /// <summary>[0, length], as a line curve's parameter is the distance from its start.</summary>
        public override Interval Domain => new Interval(0, pts[0].DistanceTo(pts[1]));
        public override string ToString() => "Line curve";
    }

    public class PolylineCurve : Curve
    {
        readonly List<Point3d> pts;
        /// <summary>Closed when the last point equals the first.</summary>
        public PolylineCurve(IEnumerable<Point3d> points) { pts = new List<Point3d>(points); }
        internal override List<Point3d> P => pts;
        internal override Curve Make(List<Point3d> points) => new PolylineCurve(points);
        public override string ToString() => "Polyline curve (" + pts.Count + " points" + (IsClosed ? ", closed)" : ")");
    }

    /// <summary>Joined curve segments, evaluated as the polyline through their points.</summary>
    public class PolyCurve : Curve
    {
        readonly List<Point3d> pts = new List<Point3d>();
        internal override List<Point3d> P => pts;
        internal override Curve Make(List<Point3d> points) { var c = new PolyCurve(); c.pts.AddRange(points); return c; }
    }

    /// <summary>A NURBS curve keeping its control points, weights and degree; evaluated as its control polygon.</summary>
    public class NurbsCurve : Curve
    {
        internal readonly List<Point3d> Cv;
        internal readonly List<double> Weights;
        internal readonly int Degree;

        internal NurbsCurve(int degree, IEnumerable<Point3d> points, IEnumerable<double> weights)
        {
            Degree = Math.Max(1, degree);
            Cv = new List<Point3d>(points);
            Weights = weights?.ToList() ?? new List<double>();
            while (Weights.Count < Cv.Count) Weights.Add(1.0);
            if (Weights.Count > Cv.Count) Weights.RemoveRange(Cv.Count, Weights.Count - Cv.Count);
        }

        internal override List<Point3d> P => Cv;
        internal override Curve Make(List<Point3d> points) => new NurbsCurve(Degree, points, points.Count == Cv.Count ? Weights : null);
        internal override void AppendPoint(Point3d p) { Cv.Add(p); Weights.Add(1.0); }
        public NurbsCurvePointList Points => new NurbsCurvePointList(this);
        /// <summary>Only a degree-1 curve is a polyline.</summary>
        public override bool TryGetPolyline(out Polyline polyline)
        {
            polyline = Degree == 1 ? new Polyline(Cv) : null;
            return polyline != null;
        }
        public override NurbsCurve ToNurbsCurve() => (NurbsCurve)Duplicate();
        public override string ToString() => "NURBS curve (degree " + Degree + ", " + Cv.Count + " control points" + (IsClosed ? ", closed)" : ")");
    }
}

namespace Rhino.Geometry.Collections
{
    /// <summary>The control points (Euclidean) and weights of a NurbsCurve.</summary>
    public class NurbsCurvePointList
    {
        readonly NurbsCurve curve;
        internal NurbsCurvePointList(NurbsCurve curve) { this.curve = curve; }
        public int Count => curve.Cv.Count;
        public Polyline ControlPolygon() => new Polyline(curve.Cv);

        public bool GetPoint(int index, out Point3d point)
        {
            bool ok = index >= 0 && index < Count;
            point = ok ? curve.Cv[index] : Point3d.Unset;
            return ok;
        }

        public double GetWeight(int index) => index >= 0 && index < Count ? curve.Weights[index] : 0;

        public bool SetPoint(int index, Point3d point, double weight)
        {
            if (index < 0 || index >= Count || !point.IsValid || !(weight > 0)) return false;
            curve.Cv[index] = point;
            curve.Weights[index] = weight;
            return true;
        }
    }
}
