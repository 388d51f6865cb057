// Stand-in for the host's API (RhinoCommon): Rhino.Geometry.Intersect.Intersection (projections, ray shots) and Rhino.Geometry.AreaMassProperties.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Intersect
{
    public static class Intersection
    {
        public static Point3d[] ProjectPointsToBreps(IEnumerable<Brep> breps, IEnumerable<Point3d> points, Vector3d direction, double tolerance) =>
            Project(breps?.Where(b => b != null).SelectMany(b => b.Triangles()), points, direction, tolerance, out _);

        public static Point3d[] ProjectPointsToBrepsEx(IEnumerable<Brep> breps, IEnumerable<Point3d> points, Vector3d direction, double tolerance, out int[] indices) =>
            Project(breps?.Where(b => b != null).SelectMany(b => b.Triangles()), points, direction, tolerance, out indices);

        public static Point3d[] ProjectPointsToMeshes(IEnumerable<Mesh> meshes, IEnumerable<Point3d> points, Vector3d direction, double tolerance) =>
            Project(meshes?.Where(m => m != null).SelectMany(m => m.Triangles()), points, direction, tolerance, out _);

        public static Point3d[] ProjectPointsToMeshesEx(IEnumerable<Mesh> meshes, IEnumerable<Point3d> points, Vector3d direction, double tolerance, out int[] indices) =>
            Project(meshes?.Where(m => m != null).SelectMany(m => m.Triangles()), points, direction, tolerance, out indices);

        /// <summary>Every hit of the line through each point along direction (both ways) with the triangles, in order along the direction,
        /// coincident hits merged; indices[i] is the index of the point that hit i came from.</summary>
        static Point3d[] Project(IEnumerable<(Point3d, Point3d, Point3d)> triangles, IEnumerable<Point3d> points, Vector3d direction, double tolerance, out int[] indices)
        {
            var tris = triangles?.ToList() ?? new List<(Point3d, Point3d, Point3d)>();
            var hits = new List<Point3d>();
            var from = new List<int>();
            Vector3d dir = direction.Unit();
            if (points != null && !dir.IsZero)
            {
                int index = 0;
                foreach (var p in points)
                {
                    var ts = new List<double>();
                    foreach (var (a, b, c) in tris)
                        if (Kernel.LineTri(p, dir, a, b, c, out double t)) ts.Add(t);
                    ts.Sort();
                    for (int k = 0; k < ts.Count; k++)
                    {
                        if (k > 0 && ts[k] - ts[k - 1] <= Math.Max(tolerance, 1e-12)) continue;
                        hits.Add(p + dir * ts[k]);
                        from.Add(index);
                    }
                    index++;
                }
            }
            indices = from.ToArray();
            return hits.ToArray();
        }

        /// <summary>Follows the ray to its nearest hit, reflects it off the hit face, and repeats up to maxReflections hits.
        /// Breps, surfaces, extrusions and meshes are shot at; an empty array on a miss.</summary>
        public static Point3d[] RayShoot(Ray3d ray, IEnumerable<GeometryBase> geometry, int maxReflections)
        {
            var tris = new List<(Point3d, Point3d, Point3d)>();
            foreach (var g in geometry ?? Enumerable.Empty<GeometryBase>())
            {
                if (g is Brep b) tris.AddRange(b.Triangles());
                else if (g is Surface s) tris.AddRange(s.ToBrep().Triangles());
                else if (g is Mesh m) tris.AddRange(m.Triangles());
            }
            var result = new List<Point3d>();
            Point3d o = ray.Position;
            Vector3d d = ray.Direction.Unit();
            if (d.IsZero || !o.IsValid) return result.ToArray();
            double eps = Kernel.Tol(tris.SelectMany(t => new[] { t.Item1, t.Item2, t.Item3 }).Concat(new[] { o }));
            for (int bounce = 0; bounce < Math.Max(0, maxReflections); bounce++)
            {
                double best = double.MaxValue;
                Vector3d normal = default;
                foreach (var (a, b, c) in tris)
                    if (Kernel.LineTri(o, d, a, b, c, out double t) && t > eps && t < best) { best = t; normal = Kernel.TriNormal(a, b, c); }
                if (best == double.MaxValue) break;
                o = o + d * best;
                result.Add(o);
                d = (d - normal * (2 * Vector3d.Dot(d, normal))).Unit();
            }
            return result.ToArray();
        }
    }
}

namespace Rhino.Geometry
{
    /// <summary>Area.</summary>
    public class AreaMassProperties
    {
        AreaMassProperties(double area) { Area = area; }
        public double Area { get; }

        static AreaMassProperties Of(IEnumerable<(Point3d, Point3d, Point3d)> tris)
        {
            double area = tris.Sum(t => Vector3d.CrossProduct(t.Item2 - t.Item1, t.Item3 - t.Item1).Length / 2);
            return area > 0 ? new AreaMassProperties(area) : null;
        }

        /// <summary>The area enclosed by a closed planar curve; null for an open or non-planar curve.</summary>
        public static AreaMassProperties Compute(Curve closedPlanarCurve, double planarTolerance)
        {
            if (closedPlanarCurve == null || !closedPlanarCurve.IsClosed || !closedPlanarCurve.IsPlanar(Math.Max(planarTolerance, 1e-12))) return null;
            var poly = Kernel.Open(closedPlanarCurve.P);
            return Of(Kernel.Triangulate(poly).Select(t => (poly[t[0]], poly[t[1]], poly[t[2]])));
        }

        public static AreaMassProperties Compute(Mesh mesh, bool area, bool firstMoments, bool secondMoments, bool productMoments) =>
            mesh == null ? null : Of(mesh.Triangles());

        public static AreaMassProperties Compute(Surface surface, bool area, bool firstMoments, bool secondMoments, bool productMoments) =>
            surface == null ? null : Of(surface.ToBrep().Triangles());

        public static AreaMassProperties Compute(Brep brep, bool area, bool firstMoments, bool secondMoments, bool productMoments) =>
            brep == null ? null : Of(brep.Triangles());
    }
}
