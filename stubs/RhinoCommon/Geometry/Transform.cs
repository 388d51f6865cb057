// Stand-in for the host's API (RhinoCommon): the 4x4 row-major transformation matrix of Rhino.Geometry.
using System;

namespace Rhino.Geometry
{
    public struct Transform
    {
        public double M00 { get; set; } public double M01 { get; set; } public double M02 { get; set; } public double M03 { get; set; }
        public double M10 { get; set; } public double M11 { get; set; } public double M12 { get; set; } public double M13 { get; set; }
        public double M20 { get; set; } public double M21 { get; set; } public double M22 { get; set; } public double M23 { get; set; }
        public double M30 { get; set; } public double M31 { get; set; } public double M32 { get; set; } public double M33 { get; set; }

        internal double[] ToArray() => new[] { M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23, M30, M31, M32, M33 };

        internal static Transform FromArray(double[] m) => new Transform
        {
            M00 = m[0], M01 = m[1], M02 = m[2], M03 = m[3], M10 = m[4], M11 = m[5], M12 = m[6], M13 = m[7],
            M20 = m[8], M21 = m[9], M22 = m[10], M23 = m[11], M30 = m[12], M31 = m[13], M32 = m[14], M33 = m[15]
        };

        static Transform Diagonal(double d) => FromArray(new[] { d, 0, 0, 0, 0, d, 0, 0, 0, 0, d, 0, 0, 0, 0, 1.0 });

        public static Transform Identity => Diagonal(1);
        public static Transform Unset { get { var a = new double[16]; for (int i = 0; i < 16; i++) a[i] = Num.Unset; return FromArray(a); } }

        public bool IsValid { get { foreach (double v in ToArray()) if (!Num.Ok(v)) return false; return true; } }

        public bool IsIdentity
        {
            get
            {
                double[] a = ToArray();
                for (int i = 0; i < 16; i++) if (Math.Abs(a[i] - (i % 5 == 0 ? 1 : 0)) > 1e-12) return false;
                return true;
            }
        }

        public static Transform Translation(Vector3d motion)
        {
            var t = Identity;
            t.M03 = motion.X; t.M13 = motion.Y; t.M23 = motion.Z;
            return t;
        }

        /// <summary>Rotation about the world Z-axis through a center.</summary>
        public static Transform Rotation(double angleRadians, Point3d rotationCenter) => RotationAbout(angleRadians, Vector3d.ZAxis, rotationCenter);

        /// <summary>Rotation that turns startDirection into endDirection, about an axis through rotationCenter.</summary>
        public static Transform Rotation(Vector3d startDirection, Vector3d endDirection, Point3d rotationCenter)
        {
            Vector3d a = startDirection.Unit(), b = endDirection.Unit();
            if (a.IsZero || b.IsZero) return Identity;
            Vector3d axis = Vector3d.CrossProduct(a, b);
            double sin = axis.Length, cos = Vector3d.Dot(a, b);
            if (sin > 1e-12) return RotationAbout(Math.Atan2(sin, cos), axis, rotationCenter);
            if (cos > 0) return Identity;
            var perp = new Plane(rotationCenter, a).XAxis; // any axis perpendicular to a
            return RotationAbout(Math.PI, perp, rotationCenter);
        }

        /// <summary>Rodrigues rotation about an axis through a center.</summary>
        internal static Transform RotationAbout(double angle, Vector3d axis, Point3d center)
        {
            Vector3d u = axis.Unit();
            double c = Math.Cos(angle), s = Math.Sin(angle), k = 1 - c, x = u.X, y = u.Y, z = u.Z;
            var r = FromArray(new[]
            {
                c + x * x * k, x * y * k - z * s, x * z * k + y * s, 0,
                y * x * k + z * s, c + y * y * k, y * z * k - x * s, 0,
                z * x * k - y * s, z * y * k + x * s, c + z * z * k, 0,
                0, 0, 0, 1.0
            });
            return Translation((Vector3d)center) * r * Translation(-(Vector3d)center);
        }

        public static Transform Scale(Point3d anchor, double scaleFactor) =>
            Translation((Vector3d)anchor) * Diagonal(scaleFactor) * Translation(-(Vector3d)anchor);

        /// <summary>Maps plane-local coordinates to world coordinates.</summary>
        internal static Transform Frame(Plane p) => FromArray(new[]
        {
            p.XAxis.X, p.YAxis.X, p.ZAxis.X, p.Origin.X,
            p.XAxis.Y, p.YAxis.Y, p.ZAxis.Y, p.Origin.Y,
            p.XAxis.Z, p.YAxis.Z, p.ZAxis.Z, p.Origin.Z,
            0, 0, 0, 1.0
        });

        /// <summary>Moves geometry from plane0 to plane1: the point at (u,v,w) of plane0 goes to (u,v,w) of plane1.</summary>
        public static Transform PlaneToPlane(Plane plane0, Plane plane1) =>
            Frame(plane0).TryGetInverse(out var inv) ? Frame(plane1) * inv : Unset;

        /// <summary>Re-expresses coordinates: a point described in plane0's coordinates gets its coordinates in plane1.</summary>
        public static Transform ChangeBasis(Plane plane0, Plane plane1) =>
            Frame(plane1).TryGetInverse(out var inv) ? inv * Frame(plane0) : Unset;

        /// <summary>Orthogonal projection onto a plane.</summary>
        public static Transform PlanarProjection(Plane plane)
        {
            Vector3d n = plane.ZAxis.Unit();
            double d = Vector3d.Dot((Vector3d)plane.Origin, n);
            return FromArray(new[]
            {
                1 - n.X * n.X, -n.X * n.Y, -n.X * n.Z, d * n.X,
                -n.Y * n.X, 1 - n.Y * n.Y, -n.Y * n.Z, d * n.Y,
                -n.Z * n.X, -n.Z * n.Y, 1 - n.Z * n.Z, d * n.Z,
                0, 0, 0, 1.0
            });
        }

        public static Transform operator *(Transform a, Transform b)
        {
            double[] x = a.ToArray(), y = b.ToArray(), m = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    m[i * 4 + j] = x[i * 4] * y[j] + x[i * 4 + 1] * y[4 + j] + x[i * 4 + 2] * y[8 + j] + x[i * 4 + 3] * y[12 + j];
            return FromArray(m);
        }

        public double Determinant
        {
            get
            {
                double[] a = ToArray();
                double det = 1;
                for (int c = 0; c < 4; c++)
                {
                    int p = c;
                    for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r * 4 + c]) > Math.Abs(a[p * 4 + c])) p = r;
                    if (a[p * 4 + c] == 0) return 0;
                    if (p != c) { SwapRows(a, p, c); det = -det; }
                    det *= a[c * 4 + c];
                    for (int r = c + 1; r < 4; r++)
                    {
                        double f = a[r * 4 + c] / a[c * 4 + c];
                        for (int k = c; k < 4; k++) a[r * 4 + k] -= f * a[c * 4 + k];
                    }
                }
                return det;
            }
        }

        static void SwapRows(double[] a, int r0, int r1)
        {
            for (int k = 0; k < 4; k++) { double t = a[r0 * 4 + k]; a[r0 * 4 + k] = a[r1 * 4 + k]; a[r1 * 4 + k] = t; }
        }

        /// <summary>Gauss-Jordan inversion with partial pivoting; false for an invalid or singular matrix.</summary>
        public bool TryGetInverse(out Transform inverseTransform)
        {
            inverseTransform = Unset;
            if (!IsValid) return false;
            double[] a = ToArray(), inv = Identity.ToArray();
            double scale = 0;
            foreach (double v in a) scale = Math.Max(scale, Math.Abs(v));
            if (scale == 0) return false;
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r * 4 + c]) > Math.Abs(a[p * 4 + c])) p = r;
                if (Math.Abs(a[p * 4 + c]) <= 1e-14 * scale) return false;
                SwapRows(a, p, c); SwapRows(inv, p, c);
                double piv = a[c * 4 + c];
                for (int k = 0; k < 4; k++) { a[c * 4 + k] /= piv; inv[c * 4 + k] /= piv; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    double f = a[r * 4 + c];
                    if (f == 0) continue;
                    for (int k = 0; k < 4; k++) { a[r * 4 + k] -= f * a[c * 4 + k]; inv[r * 4 + k] -= f * inv[c * 4 + k]; }
                }
            }
            inverseTransform = FromArray(inv);
            return true;
        }

        public TransformRigidType RigidType => IsRigid(1e-8);

        /// <summary>Rigid: affine with an orthonormal linear part (det +1 Rigid, det -1 RigidReversing).</summary>
        public TransformRigidType IsRigid(double tolerance)
        {
            if (!Similarity(out double s2, out double det, tolerance, true)) return TransformRigidType.NotRigid;
            return det > 0 ? TransformRigidType.Rigid : TransformRigidType.RigidReversing;
        }

        /// <summary>Similarity: affine with a linear part that is a uniform scale times an orthonormal matrix.</summary>
        public TransformSimilarityType SimilarityType
        {
            get
            {
                if (!Similarity(out double s2, out double det, 1e-8, false)) return TransformSimilarityType.NotSimilarity;
                return det > 0 ? TransformSimilarityType.OrientationPreserving : TransformSimilarityType.OrientationReversing;
            }
        }

        bool Similarity(out double s2, out double det, double tol, bool unitScale)
        {
            s2 = 0; det = 0;
            if (!IsValid || Math.Abs(M30) > tol || Math.Abs(M31) > tol || Math.Abs(M32) > tol || Math.Abs(M33 - 1) > tol) return false;
            double[] a = ToArray();
            var g = new double[3, 3]; // L^T L
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    g[i, j] = a[i] * a[j] + a[4 + i] * a[4 + j] + a[8 + i] * a[8 + j];
            s2 = unitScale ? 1 : (g[0, 0] + g[1, 1] + g[2, 2]) / 3;
            if (!(s2 > 1e-24)) return false;
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    if (Math.Abs(g[i, j] - (i == j ? s2 : 0)) > tol * s2) return false;
            det = a[0] * (a[5] * a[10] - a[6] * a[9]) - a[1] * (a[4] * a[10] - a[6] * a[8]) + a[2] * (a[4] * a[9] - a[5] * a[8]);
            return det != 0;
        }

        internal Point3d Apply(Point3d p)
        {
            double x = M00 * p.X + M01 * p.Y + M02 * p.Z + M03;
            double y = M10 * p.X + M11 * p.Y + M12 * p.Z + M13;
            double z = M20 * p.X + M21 * p.Y + M22 * p.Z + M23;
            double w = M30 * p.X + M31 * p.Y + M32 * p.Z + M33;
            return w != 1 && w != 0 ? new Point3d(x / w, y / w, z / w) : new Point3d(x, y, z);
        }

        internal Vector3d ApplyVector(Vector3d v) => new Vector3d(
            M00 * v.X + M01 * v.Y + M02 * v.Z, M10 * v.X + M11 * v.Y + M12 * v.Z, M20 * v.X + M21 * v.Y + M22 * v.Z);

        /// <summary>Sign of the determinant of the linear part: negative for mirroring transforms.</summary>
        internal bool Reverses => M00 * (M11 * M22 - M12 * M21) - M01 * (M10 * M22 - M12 * M20) + M02 * (M10 * M21 - M11 * M20) < 0;
    }
}
