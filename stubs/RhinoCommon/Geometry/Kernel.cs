// Stand-in for the host's API (RhinoCommon): the small geometry kernel behind Rhino.Geometry (polygons, triangles, rays, welding).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    internal static class Kernel
    {
        /// <summary>Points equal up to rounding.</summary>
        internal static bool Same(Point3d a, Point3d b) =>
            a.DistanceToSquared(b) <= 1e-20 * (1 + Vector3d.Dot((Vector3d)a, (Vector3d)a));

        /// <summary>A length tolerance relative to the size of a point set.</summary>
        internal static double Tol(IEnumerable<Point3d> pts)
        {
            var bb = BoundingBox.Of(pts);
            return bb.IsValid ? 1e-9 * (1 + bb.Diagonal.Length + ((Vector3d)bb.Max).Length) : 1e-9;
        }

        /// <summary>Parameter of point p projected on segment ab, clamped to [0,1].</summary>
        internal static double SegParam(Point3d p, Point3d a, Point3d b)
        {
            Vector3d d = b - a;
            double l2 = d.SquareLength;
            return l2 > 0 ? Math.Max(0, Math.Min(1, Vector3d.Dot(p - a, d) / l2)) : 0;
        }

        internal static double SegDist(Point3d p, Point3d a, Point3d b) => p.DistanceTo(Point3d.Lerp(a, b, SegParam(p, a, b)));

        /// <summary>Closest parameter on a polyline, i + s at fraction s of segment i.</summary>
        internal static double ClosestParameter(IList<Point3d> pts, Point3d p)
        {
            if (pts.Count < 2) return 0;
            double best = double.MaxValue, t = 0;
            for (int i = 0; i + 1 < pts.Count; i++)
            {
                double s = SegParam(p, pts[i], pts[i + 1]);
                double d = p.DistanceToSquared(Point3d.Lerp(pts[i], pts[i + 1], s));
                if (d < best) { best = d; t = i + s; }
            }
            return t;
        }

        /// <summary>Newell's vector of a polygon: its normal times twice its area (right-hand rule over the point order).</summary>
        internal static Vector3d Newell(IList<Point3d> p)
        {
            double x = 0, y = 0, z = 0;
            for (int i = 0; i < p.Count; i++)
            {
                Point3d a = p[i], b = p[(i + 1) % p.Count];
                x += (a.Y - b.Y) * (a.Z + b.Z);
                y += (a.Z - b.Z) * (a.X + b.X);
                z += (a.X - b.X) * (a.Y + b.Y);
            }
            return new Vector3d(x, y, z);
        }

        internal static double PolygonArea(IList<Point3d> p) => Newell(p).Length / 2;

        /// <summary>Drops a closing point that repeats the first.</summary>
        internal static List<Point3d> Open(IEnumerable<Point3d> pts)
        {
            var l = pts.ToList();
            if (l.Count > 1 && Same(l[0], l[l.Count - 1])) l.RemoveAt(l.Count - 1);
            return l;
        }

        /// <summary>Largest distance of the points from their least-squares plane (0 for fewer than 4 points).</summary>
        internal static double PlanarDeviation(IList<Point3d> pts)
        {
            if (pts.Count < 4) return 0;
            if (Plane.FitPlaneToPoints(pts, out Plane pl) == PlaneFitResult.Failure) return 0;
            return pts.Max(p => Math.Abs(pl.DistanceTo(p)));
        }

        static double Cross2(double[] a, double[] b, double[] c) => (b[0] - a[0]) * (c[1] - a[1]) - (b[1] - a[1]) * (c[0] - a[0]);

        /// <summary>Ear-clipping triangulation of a simple polygon (open point list) in the plane of its Newell normal.
        /// Triangles keep the polygon's orientation; index triples refer to the input list.</summary>
        internal static List<int[]> Triangulate(IList<Point3d> poly)
        {
            var tris = new List<int[]>();
            Vector3d n = Newell(poly);
            if (poly.Count < 3 || !n.Unitize()) return tris;
            var frame = new Plane(poly[0], n);
            var uv = poly.Select(p => new[] { Vector3d.Dot(p - frame.Origin, frame.XAxis), Vector3d.Dot(p - frame.Origin, frame.YAxis) }).ToArray();
            double size = 0;
            foreach (var q in uv) size = Math.Max(size, Math.Max(Math.Abs(q[0]), Math.Abs(q[1])));
            double eps = 1e-12 * size * size;
            var idx = new List<int>();
            for (int i = 0; i < poly.Count; i++)
                if (idx.Count == 0 || !Same(poly[idx[idx.Count - 1]], poly[i])) idx.Add(i);
            if (idx.Count > 1 && Same(poly[idx[0]], poly[idx[idx.Count - 1]])) idx.RemoveAt(idx.Count - 1);

            while (idx.Count > 3)
            {
                int m = idx.Count, ear = -1, flat = -1, widest = 0;
                double widestCross = double.MinValue;
                for (int i = 0; i < m && ear < 0; i++)
                {
                    int a = idx[(i + m - 1) % m], b = idx[i], c = idx[(i + 1) % m];
                    double cr = Cross2(uv[a], uv[b], uv[c]);
                    if (cr > widestCross) { widestCross = cr; widest = i; }
                    if (Math.Abs(cr) <= eps) { if (flat < 0) flat = i; continue; }
                    if (cr < 0) continue;
                    bool blocked = false;
                    foreach (int k in idx)
                    {
                        if (k == a || k == b || k == c || Same(poly[k], poly[a]) || Same(poly[k], poly[b]) || Same(poly[k], poly[c])) continue;
                        if (Cross2(uv[a], uv[b], uv[k]) >= -eps && Cross2(uv[b], uv[c], uv[k]) >= -eps && Cross2(uv[c], uv[a], uv[k]) >= -eps) { blocked = true; break; }
                    }
                    if (!blocked) ear = i;
                }
                if (ear < 0 && flat >= 0) { idx.RemoveAt(flat); continue; } // a vertex on a straight run: drop it
                if (ear < 0) ear = widest;                                    // not simple: clip the most convex corner
                tris.Add(new[] { idx[(ear + m - 1) % m], idx[ear], idx[(ear + 1) % m] });
                idx.RemoveAt(ear);
            }
            if (idx.Count == 3 && Cross2(uv[idx[0]], uv[idx[1]], uv[idx[2]]) > eps) tris.Add(idx.ToArray());
            return tris;
        }

        /// <summary>Intersection of the line o + t·d with triangle abc (Möller–Trumbore); t may be negative.</summary>
        internal static bool LineTri(Point3d o, Vector3d d, Point3d a, Point3d b, Point3d c, out double t)
        {
            t = 0;
            Vector3d e1 = b - a, e2 = c - a, p = Vector3d.CrossProduct(d, e2);
            double det = Vector3d.Dot(e1, p);
            if (Math.Abs(det) <= 1e-15 * e1.Length * e2.Length * d.Length) return false;
            Vector3d s = o - a;
            double u = Vector3d.Dot(s, p) / det;
            if (u < -1e-10 || u > 1 + 1e-10) return false;
            Vector3d q = Vector3d.CrossProduct(s, e1);
            double v = Vector3d.Dot(d, q) / det;
            if (v < -1e-10 || u + v > 1 + 1e-10) return false;
            t = Vector3d.Dot(e2, q) / det;
            return true;
        }

        internal static Vector3d TriNormal(Point3d a, Point3d b, Point3d c) => Vector3d.CrossProduct(b - a, c - a).Unit();

        /// <summary>Distance from p to the (filled) triangle abc.</summary>
        internal static double DistToTri(Point3d p, Point3d a, Point3d b, Point3d c)
        {
            Vector3d n = TriNormal(a, b, c);
            if (!n.IsZero)
            {
                double h = Vector3d.Dot(p - a, n);
                Point3d q = p - n * h;
                if (Vector3d.Dot(Vector3d.CrossProduct(b - a, q - a), n) >= 0 && Vector3d.Dot(Vector3d.CrossProduct(c - b, q - b), n) >= 0
                    && Vector3d.Dot(Vector3d.CrossProduct(a - c, q - c), n) >= 0) return Math.Abs(h);
            }
            return Math.Min(SegDist(p, a, b), Math.Min(SegDist(p, b, c), SegDist(p, c, a)));
        }

        /// <summary>Welds points closer than tol: returns the welded index of each input point and fills unique.</summary>
        internal static int[] Weld(IList<Point3d> pts, double tol, List<Point3d> unique)
        {
            var cells = new Dictionary<(long, long, long), List<int>>();
            var ids = new int[pts.Count];
            double cell = tol > 0 ? tol : 1e-12;
            for (int i = 0; i < pts.Count; i++)
            {
                Point3d p = pts[i];
                long kx = (long)Math.Floor(p.X / cell), ky = (long)Math.Floor(p.Y / cell), kz = (long)Math.Floor(p.Z / cell);
                int found = -1;
                for (long dx = -1; dx <= 1 && found < 0; dx++)
                    for (long dy = -1; dy <= 1 && found < 0; dy++)
                        for (long dz = -1; dz <= 1 && found < 0; dz++)
                            if (cells.TryGetValue((kx + dx, ky + dy, kz + dz), out var list))
                                foreach (int j in list)
                                    if (unique[j].DistanceToSquared(p) <= tol * tol) { found = j; break; }
                if (found < 0)
                {
                    found = unique.Count;
                    unique.Add(p);
                    if (!cells.TryGetValue((kx, ky, kz), out var list)) cells[(kx, ky, kz)] = list = new List<int>();
                    list.Add(found);
                }
                ids[i] = found;
            }
            return ids;
        }

        /// <summary>Counts the faces using each undirected edge of polygons given by welded vertex indices.</summary>
        internal static Dictionary<(int, int), int> EdgeUse(IEnumerable<int[]> polygons)
        {
            var use = new Dictionary<(int, int), int>();
            foreach (var f in polygons)
                for (int i = 0; i < f.Length; i++)
                {
                    int a = f[i], b = f[(i + 1) % f.Length];
                    if (a == b) continue;
                    var key = a < b ? (a, b) : (b, a);
                    use.TryGetValue(key, out int n);
                    use[key] = n + 1;
                }
            return use;
        }

        /// <summary>Jacobi eigen-decomposition of a symmetric 3x3 matrix; eigenvalues ascending with their unit eigenvectors.</summary>
        internal static void Eigen(double[,] m, out double[] values, out Vector3d[] vectors)
        {
            var a = (double[,])m.Clone();
            var v = new double[3, 3] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
            for (int sweep = 0; sweep < 60; sweep++)
            {
                double off = a[0, 1] * a[0, 1] + a[0, 2] * a[0, 2] + a[1, 2] * a[1, 2];
                double diag = a[0, 0] * a[0, 0] + a[1, 1] * a[1, 1] + a[2, 2] * a[2, 2];
                if (off <= 1e-30 * diag || off == 0) break;
                for (int p = 0; p < 2; p++)
                    for (int q = p + 1; q < 3; q++)
                    {
                        if (a[p, q] == 0) continue;
                        double theta = (a[q, q] - a[p, p]) / (2 * a[p, q]);
                        double t = theta == 0 ? 1 : Math.Sign(theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1));
                        double c = 1 / Math.Sqrt(t * t + 1), s = t * c;
                        for (int k = 0; k < 3; k++)
                        {
                            double akp = a[k, p], akq = a[k, q];
                            a[k, p] = c * akp - s * akq; a[k, q] = s * akp + c * akq;
                        }
                        for (int k = 0; k < 3; k++)
                        {
                            double apk = a[p, k], aqk = a[q, k];
                            a[p, k] = c * apk - s * aqk; a[q, k] = s * apk + c * aqk;
                        }
                        for (int k = 0; k < 3; k++)
                        {
                            double vkp = v[k, p], vkq = v[k, q];
                            v[k, p] = c * vkp - s * vkq; v[k, q] = s * vkp + c * vkq;
                        }
                    }
            }
            var order = new[] { 0, 1, 2 }.OrderBy(i => a[i, i]).ToArray();
            values = order.Select(i => a[i, i]).ToArray();
            vectors = order.Select(i => new Vector3d(v[0, i], v[1, i], v[2, i]).Unit()).ToArray();
        }

        /// <summary>Signed volume enclosed by oriented triangles (positive when they face outward).</summary>
        internal static double Volume(IEnumerable<(Point3d, Point3d, Point3d)> tris)
        {
            double v = 0;
            foreach (var (a, b, c) in tris)
                v += Vector3d.Dot((Vector3d)a, Vector3d.CrossProduct((Vector3d)b, (Vector3d)c));
            return v / 6;
        }
    }
}
