// Stand-in for the host's API (RhinoCommon): points, vectors, intervals, lines, rays and the small value types of Rhino.Geometry.
using System;
using System.Globalization;
using XForm = Rhino.Geometry.Transform;

namespace Rhino.Geometry
{
    /// <summary>Numeric helpers shared by the geometry stand-in.</summary>
    internal static class Num
    {
        internal const double Unset = -1.23432101234321e+308;
        internal static bool Ok(double v) => v != Unset && !double.IsNaN(v) && !double.IsInfinity(v);
        internal static string S(double v) => v.ToString("G", CultureInfo.InvariantCulture);
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public static Point3d Unset => new Point3d(Num.Unset, Num.Unset, Num.Unset);
        public bool IsValid => Num.Ok(X) && Num.Ok(Y) && Num.Ok(Z);
        public void Transform(XForm xform) => this = xform.Apply(this);
        public double DistanceToSquared(Point3d other) => (this - other).SquareLength;
        public double DistanceTo(Point3d other) => (this - other).Length;
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static explicit operator Vector3d(Point3d p) => new Vector3d(p.X, p.Y, p.Z);
        internal static Point3d Lerp(Point3d a, Point3d b, double t) => a + (b - a) * t;
        public override string ToString() => Num.S(X) + "," + Num.S(Y) + "," + Num.S(Z);
    }

    public struct Point3f
    {
        public Point3f(float x, float y, float z) { X = x; Y = y; Z = z; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public static implicit operator Point3d(Point3f p) => new Point3d(p.X, p.Y, p.Z);
        public override string ToString() => ((Point3d)this).ToString();
    }

    public struct Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Vector3d(Point3d point) : this(point.X, point.Y, point.Z) { }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        internal static Vector3d Unset => new Vector3d(Num.Unset, Num.Unset, Num.Unset);
        public double Length => Math.Sqrt(SquareLength);
        internal double SquareLength => X * X + Y * Y + Z * Z;
        internal bool IsValid => Num.Ok(X) && Num.Ok(Y) && Num.Ok(Z);
        public bool IsZero => X == 0 && Y == 0 && Z == 0;
        public bool IsTiny() => Math.Abs(X) <= 1e-12 && Math.Abs(Y) <= 1e-12 && Math.Abs(Z) <= 1e-12;

        public bool Unitize()
        {
            double len = Length;
            if (!(len > 0) || !Num.Ok(len)) return false;
            X /= len; Y /= len; Z /= len;
            return true;
        }

        internal Vector3d Unit() { var v = this; v.Unitize(); return v; }

        public bool Rotate(double angleRadians, Vector3d rotationAxis)
        {
            if (rotationAxis.IsZero || !Num.Ok(angleRadians)) return false;
            this = XForm.RotationAbout(angleRadians, rotationAxis, Point3d.Origin).ApplyVector(this);
            return true;
        }

        public void Transform(XForm transformation) => this = transformation.ApplyVector(this);

        public int IsParallelTo(Vector3d other) => IsParallelTo(other, Math.PI / 180.0);

        /// <summary>1: parallel, -1: antiparallel, 0: neither (or a zero vector), within an angle tolerance in radians.</summary>
        public int IsParallelTo(Vector3d other, double angleTolerance)
        {
            double la = Length, lb = other.Length;
            if (!(la > 0) || !(lb > 0)) return 0;
            double cos = Dot(this, other) / (la * lb), lim = Math.Cos(angleTolerance);
            return cos >= lim ? 1 : cos <= -lim ? -1 : 0;
        }

        public static Vector3d CrossProduct(Vector3d a, Vector3d b) =>
            new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        internal static double Dot(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public static Vector3d operator *(Vector3d v, double t) => new Vector3d(v.X * t, v.Y * t, v.Z * t);
        public static Vector3d operator -(Vector3d v) => new Vector3d(-v.X, -v.Y, -v.Z);
        public static Point3d operator +(Vector3d v, Point3d p) => p + v;
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public override string ToString() => Num.S(X) + "," + Num.S(Y) + "," + Num.S(Z);
    }

    public struct Interval
    {
        public Interval(double t0, double t1) { T0 = t0; T1 = t1; }
        public double T0 { get; set; }
        public double T1 { get; set; }
        internal double Length => T1 - T0;
        internal double ParameterAt(double normalized) => T0 + (T1 - T0) * normalized;
    }

    public struct Line
    {
        public Line(Point3d from, Point3d to) { From = from; To = to; }
        public Point3d From { get; set; }
        public Point3d To { get; set; }
        public static Line Unset => new Line(Point3d.Unset, Point3d.Unset);
        public Vector3d Direction => To - From;
        public double Length => From.DistanceTo(To);
        public bool IsValid => From.IsValid && To.IsValid && From.DistanceToSquared(To) > 0;
        public bool Transform(XForm xform)
        {
            From = xform.Apply(From);
            To = xform.Apply(To);
            return From.IsValid && To.IsValid;
        }
    }

    public struct Ray3d
    {
        public Ray3d(Point3d position, Vector3d direction) { Position = position; Direction = direction; }
        public Point3d Position { get; }
        public Vector3d Direction { get; }
    }

    /// <summary>A circle; the kernel makes no circular curves, so TryGetCircle never yields one.</summary>
    public struct Circle
    {
        public double Radius { get; internal set; }
    }

    /// <summary>An arc; the kernel makes no circular curves, so TryGetArc never yields one.</summary>
    public struct Arc
    {
        public double Radius { get; internal set; }
        internal double Angle { get; set; }
        public double Length => Math.Abs(Radius * Angle);
    }

    /// <summary>A triangle (C == D) or quad face of a mesh, by vertex indices.</summary>
    public struct MeshFace
    {
        internal MeshFace(int a, int b, int c) : this(a, b, c, c) { }
        internal MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }
        public int A { get; }
        public int B { get; }
        public int C { get; }
        public int D { get; }
        internal bool IsTriangle => C == D;
        internal MeshFace Flipped => IsTriangle ? new MeshFace(A, C, B) : new MeshFace(A, D, C, B);
    }

    public enum ComponentIndexType { InvalidType = 0, InstanceDefinitionPart = 15 }

    public struct ComponentIndex
    {
        public ComponentIndex(ComponentIndexType type, int index) { ComponentIndexType = type; Index = index; }
        public static ComponentIndex Unset => new ComponentIndex(ComponentIndexType.InvalidType, -1);
        public ComponentIndexType ComponentIndexType { get; }
        public int Index { get; }
    }

    public enum CurveEnd { None = 0, Start = 1, End = 2, Both = 3 }
    public enum CurveExtensionStyle { Line = 0, Arc = 1, Smooth = 2 }
    public enum PointContainment { Unset = 0, Inside = 1, Outside = 2, Coincident = 3 }
    public enum PlaneFitResult { Success = 0, Inconclusive = 1, Failure = -1 }
    public enum TransformRigidType { RigidReversing = -1, NotRigid = 0, Rigid = 1 }
    public enum TransformSimilarityType { OrientationReversing = -1, NotSimilarity = 0, OrientationPreserving = 1 }
}
