// Stand-in for the host's API (RhinoCommon): Brep as a faceted solid or surface (planar polygonal faces), with its surface and loop lists.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry.Collections;
using XForm = Rhino.Geometry.Transform;

namespace Rhino.Geometry
{
    /// <summary>A boundary representation made of planar faces, each an outer loop polygon (open point list, counter-clockwise seen from outside).
    /// Its Surfaces are one planar patch per face; its Loops are the face boundaries.</summary>
    public class Brep : GeometryBase
    {
        internal readonly List<Point3d[]> Polys = new List<Point3d[]>();

        internal Brep() { }
        internal Brep(IEnumerable<IEnumerable<Point3d>> faces) { foreach (var f in faces) AddFace(f); }
        internal void AddFace(IEnumerable<Point3d> polygon) { var p = Kernel.Open(polygon); if (p.Count >= 3) Polys.Add(p.ToArray()); }

        public BrepSurfaceList Surfaces => new BrepSurfaceList(this);
        public BrepLoopList Loops => new BrepLoopList(this);

        public override ObjectType ObjectType => ObjectType.Brep;
        public override bool IsValid => Polys.Count > 0 && Polys.All(f => f.Length >= 3 && f.All(p => p.IsValid));
        public override GeometryBase Duplicate() => new Brep(Polys);

        /// <summary>Moves every vertex; a mirroring transform also reverses the faces so that they keep facing outward.</summary>
        public override bool Transform(XForm xform)
        {
            bool reverse = xform.Reverses;
            for (int k = 0; k < Polys.Count; k++)
            {
                var f = Polys[k].Select(p => xform.Apply(p)).ToArray();
                if (reverse) Array.Reverse(f);
                Polys[k] = f;
            }
            return true;
        }

        internal override IEnumerable<Point3d> BoxPoints() => Polys.SelectMany(f => f);

        internal IEnumerable<(Point3d, Point3d, Point3d)> Triangles()
        {
            foreach (var f in Polys)
                foreach (var t in Kernel.Triangulate(f))
                    yield return (f[t[0]], f[t[1]], f[t[2]]);
        }

        /// <summary>Faces as welded vertex indices, with the welded vertices.</summary>
        internal List<int[]> Topology(out List<Point3d> vertices)
        {
            vertices = new List<Point3d>();
            var all = Polys.SelectMany(f => f).ToList();
            var ids = Kernel.Weld(all, Kernel.Tol(all), vertices);
            var faces = new List<int[]>();
            int k = 0;
            foreach (var f in Polys) { faces.Add(ids.Skip(k).Take(f.Length).ToArray()); k += f.Length; }
            return faces;
        }

        /// <summary>Closed: every edge is shared by two faces.</summary>
        public bool IsSolid => Polys.Count > 0 && Kernel.EdgeUse(Topology(out _)).Values.All(n => n == 2);

        /// <summary>One face that is its whole (untrimmed) planar patch.</summary>
        public bool IsSurface
        {
            get
            {
                if (Polys.Count != 1) return false;
                var s = Patch(0);
                double patch = s.Width.Length * s.Height.Length, area = Kernel.PolygonArea(Polys[0]);
                return Math.Abs(patch - area) <= 1e-9 * Math.Max(1, patch);
            }
        }

        /// <summary>The planar patch under face i: its plane (X along the first edge, Z the face normal) and the face's extents in it.</summary>
        internal PlaneSurface Patch(int i)
        {
            var f = Polys[i];
            Vector3d n = Kernel.Newell(f), x = default;
            for (int k = 0; k < f.Length && x.IsZero; k++) x = f[(k + 1) % f.Length] - f[k];
            var plane = new Plane(f[0], x, Vector3d.CrossProduct(n, x));
            var box = Box.FromPoints(plane, f);
            return new PlaneSurface(plane, box.X, box.Y);
        }

        /// <summary>Inside a closed brep, by the parity of ray crossings (majority of three rays); points within tolerance of a face count as inside unless strictlyIn.</summary>
        public bool IsPointInside(Point3d point, double tolerance, bool strictlyIn)
        {
            if (!IsSolid || !point.IsValid) return false;
            var tris = Triangles().ToList();
            if (tris.Any(t => Kernel.DistToTri(point, t.Item1, t.Item2, t.Item3) <= tolerance)) return !strictlyIn;
            var dirs = new[] { new Vector3d(0.5773, 0.5821, 0.5727), new Vector3d(-0.6123, 0.3719, 0.6981), new Vector3d(0.4129, -0.8274, 0.3803) };
            int votes = 0;
            foreach (var d in dirs)
            {
                int hits = 0;
                foreach (var (a, b, c) in tris)
                    if (Kernel.LineTri(point, d, a, b, c, out double t) && t > 0) hits++;
                if (hits % 2 == 1) votes++;
            }
            return votes >= 2;
        }

        /// <summary>Reverses the orientation of every face.</summary>
        public void Flip()
        {
            foreach (var f in Polys) Array.Reverse(f);
        }

        /// <summary>Caps every planar loop of naked edges with a face; null when nothing could be capped.
        /// A capped closed result is oriented to face outward.</summary>
        public Brep CapPlanarHoles(double tolerance)
        {
            var faces = Topology(out var verts);
            var use = Kernel.EdgeUse(faces);
            // naked edges, reversed so that the caps run against their neighbours
            var next = new Dictionary<int, List<int>>();
            foreach (var f in faces)
                for (int i = 0; i < f.Length; i++)
                {
                    int a = f[i], b = f[(i + 1) % f.Length];
                    if (a == b || use[a < b ? (a, b) : (b, a)] != 1) continue;
                    if (!next.TryGetValue(b, out var l)) next[b] = l = new List<int>();
                    l.Add(a);
                }
            var result = new Brep(Polys);
            int capped = 0;
            double size = BoundingBox.Of(verts).Diagonal.Length;
            while (next.Count > 0)
            {
                int start = next.Keys.First(), cur = start;
                var loop = new List<int>();
                while (next.TryGetValue(cur, out var outs))
                {
                    loop.Add(cur);
                    int to = outs[0];
                    outs.RemoveAt(0);
                    if (outs.Count == 0) next.Remove(cur);
                    cur = to;
                    if (cur == start) break;
                }
                if (cur != start || loop.Count < 3) continue;
                var poly = loop.Select(i => verts[i]).ToList();
                if (Kernel.PlanarDeviation(poly) > Math.Max(tolerance, 1e-9 * (1 + size))) continue;
                if (Kernel.Triangulate(poly).Count == 0) continue;
                result.AddFace(poly);
                capped++;
            }
            if (capped == 0) return null;
            if (result.IsSolid && Kernel.Volume(result.Triangles()) < 0) result.Flip();
            return result;
        }

        /// <summary>Moves the shape along the rail: one copy per rail vertex, turned by a frame carried along the rail with minimal rotation
        /// (at an inner vertex the frame faces the mean of the two segment directions); consecutive copies are joined with quads.</summary>
        public static Brep[] CreateFromSweep(Curve rail, Curve shape, bool closed, double tolerance)
        {
            if (rail == null || shape == null || !rail.PerpendicularFrameAt(rail.Domain.T0, out Plane start)) return new Brep[0];
            bool wrap = closed && rail.IsClosed;
            var r = new List<Point3d>();
            foreach (var p in wrap ? Kernel.Open(rail.P) : rail.P)
                if (r.Count == 0 || r[r.Count - 1].DistanceTo(p) > Math.Max(tolerance, 1e-12)) r.Add(p);
            bool shapeClosed = shape.IsClosed;
            var s = shapeClosed ? Kernel.Open(shape.P) : new List<Point3d>(shape.P);
            if (r.Count < 2 || s.Count < 2) return new Brep[0];

            int n = r.Count;
            var tangents = new Vector3d[n];
            for (int k = 0; k < n; k++)
            {
                bool hasPrev = wrap || k > 0, hasNext = wrap || k < n - 1;
                Vector3d prev = hasPrev ? (r[k] - r[(k - 1 + n) % n]).Unit() : default, nextDir = hasNext ? (r[(k + 1) % n] - r[k]).Unit() : default;
                Vector3d t = (prev + nextDir).Unit();
                tangents[k] = t.IsZero ? (nextDir.IsZero ? prev : nextDir) : t;
            }
            var sections = new List<Point3d[]>();
            Plane frame = start;
            Vector3d tan = start.ZAxis;
            for (int k = 0; k < n; k++)
            {
                var rot = XForm.Rotation(tan, tangents[k], Point3d.Origin);
                frame = Plane.Raw(r[k], rot.ApplyVector(frame.XAxis), rot.ApplyVector(frame.YAxis), rot.ApplyVector(frame.ZAxis));
                tan = tangents[k];
                var move = XForm.PlaneToPlane(start, frame);
                sections.Add(s.Select(p => move.Apply(p)).ToArray());
            }

            var brep = new Brep();
            int ks = wrap ? n : n - 1, js = shapeClosed ? s.Count : s.Count - 1;
            for (int k = 0; k < ks; k++)
            {
                Point3d[] a = sections[k], b = sections[(k + 1) % n];
                for (int j = 0; j < js; j++)
                {
                    int j1 = (j + 1) % s.Count;
                    brep.AddFace(new[] { a[j], a[j1], b[j1], b[j] });
                }
            }
            if (brep.Polys.Count == 0) return new Brep[0];
            // a closed shape turning clockwise about the rail would give inward faces
            if (shapeClosed && Vector3d.Dot(Kernel.Newell(sections[0]), tangents[0]) < 0) brep.Flip();
            return new[] { brep };
        }

        /// <summary>A closed box of 6 outward faces.</summary>
        public static Brep CreateFromBox(BoundingBox box)
        {
            if (!box.IsValid) return null;
            var c = box.GetCorners();
            int[][] sides = { new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 }, new[] { 1, 2, 6, 5 }, new[] { 2, 3, 7, 6 }, new[] { 3, 0, 4, 7 } };
            return new Brep(sides.Select(s => s.Select(i => c[i])));
        }

        public override string ToString() => "Brep (" + Polys.Count + (Polys.Count == 1 ? " face, " : " faces, ") + (IsSolid ? "closed)" : "open)");
    }

    /// <summary>The boundary loop of a Brep face.</summary>
    public class BrepLoop
    {
        readonly Brep brep;
        readonly int face;
        internal BrepLoop(Brep brep, int face) { this.brep = brep; this.face = face; }
        /// <summary>The closed polyline around the face.</summary>
        public Curve To3dCurve()
        {
            var f = brep.Polys[face];
            return new PolylineCurve(f.Concat(new[] { f[0] }));
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public class BrepSurfaceList
    {
        readonly Brep brep;
        internal BrepSurfaceList(Brep brep) { this.brep = brep; }
        public int Count => brep.Polys.Count;
        public Surface this[int index] => brep.Patch(index);
    }

    public class BrepLoopList
    {
        readonly Brep brep;
        internal BrepLoopList(Brep brep) { this.brep = brep; }
        public int Count => brep.Polys.Count;
        public BrepLoop this[int index] => index >= 0 && index < Count ? new BrepLoop(brep, index) : throw new IndexOutOfRangeException();
    }
}
