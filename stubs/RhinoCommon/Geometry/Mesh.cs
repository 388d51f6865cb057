// Stand-in for the host's API (RhinoCommon): Mesh (vertices + triangle/quad faces), its vertex and face lists, and MeshingParameters.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry.Collections;
using XForm = Rhino.Geometry.Transform;

namespace Rhino.Geometry
{
    /// <summary>Meshing settings; the kernel's faces are planar polygons, so every setting meshes them exactly.</summary>
    public class MeshingParameters
    {
        public static MeshingParameters QualityRenderMesh => new MeshingParameters();
    }

    public class Mesh : GeometryBase
    {
        internal readonly List<Point3d> V = new List<Point3d>();
        internal readonly List<MeshFace> F = new List<MeshFace>();
        /// <summary>Vertex normals; in use only while there is one per vertex.</summary>
        internal readonly List<Vector3d> N = new List<Vector3d>();

        public Mesh() { }
        public MeshVertexList Vertices => new MeshVertexList(this);
        public MeshFaceList Faces => new MeshFaceList(this);
        internal bool HasNormals => N.Count == V.Count && V.Count > 0;

        public override ObjectType ObjectType => ObjectType.Mesh;
        public override bool IsValid => V.Count >= 3 && F.Count > 0 && F.All(FaceOk) && V.All(p => p.IsValid);
        bool FaceOk(MeshFace f) => new[] { f.A, f.B, f.C, f.D }.All(i => i >= 0 && i < V.Count);

        public override GeometryBase Duplicate() => DuplicateMesh();
        public Mesh DuplicateMesh()
        {
            var m = new Mesh();
            m.V.AddRange(V); m.F.AddRange(F); m.N.AddRange(N);
            return m;
        }

        public override bool Transform(XForm xform)
        {
            for (int i = 0; i < V.Count; i++) V[i] = xform.Apply(V[i]);
            if (HasNormals) RebuildNormals();
            return true;
        }

        internal override IEnumerable<Point3d> BoxPoints() => V;

        internal IEnumerable<(Point3d, Point3d, Point3d)> Triangles()
        {
            foreach (var f in F.Where(FaceOk))
            {
                yield return (V[f.A], V[f.B], V[f.C]);
                if (!f.IsTriangle) yield return (V[f.A], V[f.C], V[f.D]);
            }
        }

        internal Vector3d FaceNormal(MeshFace f) => f.IsTriangle
            ? Kernel.TriNormal(V[f.A], V[f.B], V[f.C])
            : Vector3d.CrossProduct(V[f.C] - V[f.A], V[f.D] - V[f.B]).Unit();

        /// <summary>Closed when, with coincident vertices welded, no edge is used by a single face.</summary>
        public bool IsClosed
        {
            get
            {
                if (F.Count == 0) return false;
                var ids = Kernel.Weld(V, Kernel.Tol(V), new List<Point3d>());
                var polys = F.Where(FaceOk).Select(f => (f.IsTriangle ? new[] { f.A, f.B, f.C } : new[] { f.A, f.B, f.C, f.D }).Select(i => ids[i]).ToArray());
                return Kernel.EdgeUse(polys).Values.All(n => n >= 2);
            }
        }

        /// <summary>Removes faces with bad indices and vertices no face uses.</summary>
        public bool Compact()
        {
            F.RemoveAll(f => !FaceOk(f));
            var map = Enumerable.Repeat(-1, V.Count).ToArray();
            bool normals = HasNormals;
            var nv = new List<Point3d>();
            var nn = new List<Vector3d>();
            int Map(int i)
            {
                if (map[i] < 0) { map[i] = nv.Count; nv.Add(V[i]); if (normals) nn.Add(N[i]); }
                return map[i];
            }
            for (int k = 0; k < F.Count; k++)
            {
                var f = F[k];
                int a = Map(f.A), b = Map(f.B), c = Map(f.C), d = f.IsTriangle ? c : Map(f.D);
                F[k] = new MeshFace(a, b, c, d);
            }
            V.Clear(); V.AddRange(nv);
            N.Clear(); N.AddRange(nn);
            return true;
        }

        public void Append(Mesh other)
        {
            if (other == null) return;
            bool normals = (HasNormals || V.Count == 0) && other.HasNormals;
            int offset = V.Count;
            V.AddRange(other.V);
            F.AddRange(other.F.Select(f => new MeshFace(f.A + offset, f.B + offset, f.C + offset, f.D + offset)));
            if (normals) N.AddRange(other.N); else N.Clear();
        }

        public void Append(IEnumerable<Mesh> meshes)
        {
            if (meshes != null) foreach (var m in meshes) Append(m);
        }

        /// <summary>Barycentric point of a face: t0·A + t1·B + t2·C + t3·D.</summary>
        public Point3d PointAt(int faceIndex, double t0, double t1, double t2, double t3)
        {
            if (faceIndex < 0 || faceIndex >= F.Count) return Point3d.Unset;
            var f = F[faceIndex];
            Vector3d p = (Vector3d)V[f.A] * t0 + (Vector3d)V[f.B] * t1 + (Vector3d)V[f.C] * t2 + (Vector3d)V[f.D] * t3;
            return new Point3d(p.X, p.Y, p.Z);
        }

        /// <summary>Interpolated vertex normals (the face normal when the mesh has none).</summary>
        public Vector3d NormalAt(int faceIndex, double t0, double t1, double t2, double t3)
        {
            if (faceIndex < 0 || faceIndex >= F.Count) return Vector3d.Unset;
            var f = F[faceIndex];
            if (!HasNormals) return FaceNormal(f);
            var n = (N[f.A] * t0 + N[f.B] * t1 + N[f.C] * t2 + N[f.D] * t3).Unit();
            return n.IsZero ? FaceNormal(f) : n;
        }

        /// <summary>Vertex normals: the area-weighted average of the normals of the faces using the vertex.</summary>
        public void RebuildNormals()
        {
            var acc = new Vector3d[V.Count];
            foreach (var f in F.Where(FaceOk))
            {
                Vector3d n = f.IsTriangle ? Vector3d.CrossProduct(V[f.B] - V[f.A], V[f.C] - V[f.A])
                                          : Vector3d.CrossProduct(V[f.C] - V[f.A], V[f.D] - V[f.B]);
                foreach (int i in f.IsTriangle ? new[] { f.A, f.B, f.C } : new[] { f.A, f.B, f.C, f.D }) acc[i] = acc[i] + n;
            }
            N.Clear();
            N.AddRange(acc.Select(n => n.Unit()));
        }

        public void Flip(bool vertexNormals, bool faceNormals, bool faceOrientation)
        {
            if (faceOrientation) for (int i = 0; i < F.Count; i++) F[i] = F[i].Flipped;
            if (vertexNormals) for (int i = 0; i < N.Count; i++) N[i] = -N[i];
        }

        /// <summary>Triangulates a closed polygon (ear clipping in its plane); faces follow the polygon's orientation.</summary>
        public static Mesh CreateFromClosedPolyline(Polyline polyline)
        {
            if (polyline == null || !polyline.IsClosed) return null;
            var pts = Kernel.Open(polyline);
            var tris = Kernel.Triangulate(pts);
            if (tris.Count == 0) return null;
            var m = new Mesh();
            m.V.AddRange(pts);
            m.F.AddRange(tris.Select(t => new MeshFace(t[0], t[1], t[2])));
            m.RebuildNormals();
            return m;
        }

        /// <summary>One mesh per B-rep face: the face polygon, triangulated.</summary>
        public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
        {
            if (brep == null) return new Mesh[0];
            var meshes = new List<Mesh>();
            foreach (var face in brep.Polys)
            {
                var tris = Kernel.Triangulate(face);
                if (tris.Count == 0) continue;
                var m = new Mesh();
                m.V.AddRange(face);
                m.F.AddRange(tris.Select(t => new MeshFace(t[0], t[1], t[2])));
                m.RebuildNormals();
                meshes.Add(m);
            }
            return meshes.ToArray();
        }

        /// <summary>A closed box of quads facing outward, each side a grid of its own vertices.</summary>
        public static Mesh CreateFromBox(BoundingBox box, int xCount, int yCount, int zCount)
        {
            if (!box.IsValid) return null;
            int nx = Math.Max(1, xCount), ny = Math.Max(1, yCount), nz = Math.Max(1, zCount);
            Vector3d dx = new Vector3d(box.Max.X - box.Min.X, 0, 0), dy = new Vector3d(0, box.Max.Y - box.Min.Y, 0), dz = new Vector3d(0, 0, box.Max.Z - box.Min.Z);
            Point3d o = box.Min, top = o + dz, back = o + dy, right = o + dx;
            var m = new Mesh();
            m.AddGrid(o, dy, dx, ny, nx);      // bottom, -Z
            m.AddGrid(top, dx, dy, nx, ny);    // top, +Z
            m.AddGrid(o, dx, dz, nx, nz);      // front, -Y
            m.AddGrid(back, dz, dx, nz, nx);   // back, +Y
            m.AddGrid(o, dz, dy, nz, ny);      // left, -X
            m.AddGrid(right, dy, dz, ny, nz);  // right, +X
            m.RebuildNormals();
            return m;
        }

        /// <summary>A grid of nu × nv quads from corner o spanning du and dv, facing du × dv.</summary>
        void AddGrid(Point3d o, Vector3d du, Vector3d dv, int nu, int nv)
        {
            int start = V.Count;
            for (int j = 0; j <= nv; j++)
                for (int i = 0; i <= nu; i++)
                    V.Add(o + du * ((double)i / nu) + dv * ((double)j / nv));
            for (int j = 0; j < nv; j++)
                for (int i = 0; i < nu; i++)
                {
                    int a = start + j * (nu + 1) + i;
                    F.Add(new MeshFace(a, a + 1, a + nu + 2, a + nu + 1));
                }
        }

        public override string ToString() => "Mesh (" + V.Count + " vertices, " + F.Count + " faces)";
    }
}

namespace Rhino.Geometry.Collections
{
    public class MeshVertexList
    {
        readonly Mesh mesh;
        internal MeshVertexList(Mesh mesh) { this.mesh = mesh; }
        public int Count => mesh.V.Count;
        public Point3f this[int index] { get { var p = mesh.V[index]; return new Point3f((float)p.X, (float)p.Y, (float)p.Z); } }
        public int Add(Point3d vertex) { mesh.V.Add(vertex); return mesh.V.Count - 1; }
        public bool SetVertex(int index, Point3d vertex)
        {
            if (index < 0 || index >= mesh.V.Count) return false;
            mesh.V[index] = vertex;
            return true;
        }
        public Point3d[] ToPoint3dArray() => mesh.V.ToArray();
    }

    public class MeshFaceList
    {
        readonly Mesh mesh;
        internal MeshFaceList(Mesh mesh) { this.mesh = mesh; }
        public int Count => mesh.F.Count;
        public MeshFace this[int index] => mesh.F[index];
        public int AddFace(int vertex1, int vertex2, int vertex3, int vertex4) { mesh.F.Add(new MeshFace(vertex1, vertex2, vertex3, vertex4)); return mesh.F.Count - 1; }

        /// <summary>Splits each quad along its shorter diagonal.</summary>
        public bool ConvertQuadsToTriangles()
        {
            var v = mesh.V;
            var result = new List<MeshFace>();
            foreach (var f in mesh.F)
            {
                if (f.IsTriangle) { result.Add(f); continue; }
                if (v[f.A].DistanceToSquared(v[f.C]) <= v[f.B].DistanceToSquared(v[f.D]))
                { result.Add(new MeshFace(f.A, f.B, f.C)); result.Add(new MeshFace(f.A, f.C, f.D)); }
                else
                { result.Add(new MeshFace(f.B, f.C, f.D)); result.Add(new MeshFace(f.B, f.D, f.A)); }
            }
            mesh.F.Clear(); mesh.F.AddRange(result);
            return true;
        }

        /// <summary>Removes faces with bad or repeated indices or no area (a quad with one repeated corner becomes a triangle); returns how many were removed.</summary>
        public int CullDegenerateFaces()
        {
            int before = mesh.F.Count;
            var v = mesh.V;
            var result = new List<MeshFace>();
            foreach (var f in mesh.F)
            {
                var idx = (f.IsTriangle ? new[] { f.A, f.B, f.C } : new[] { f.A, f.B, f.C, f.D }).ToList();
                if (idx.Any(i => i < 0 || i >= v.Count)) continue;
                for (int k = idx.Count - 1; k >= 0 && idx.Count > 3; k--)
                    if (idx[k] == idx[(k + 1) % idx.Count]) idx.RemoveAt(k);
                if (idx.Distinct().Count() != idx.Count) continue;
                var face = idx.Count == 3 ? new MeshFace(idx[0], idx[1], idx[2]) : new MeshFace(idx[0], idx[1], idx[2], idx[3]);
                var pts = idx.Select(i => v[i]).ToList();
                double size = BoundingBox.Of(pts).Diagonal.Length;
                if (Kernel.PolygonArea(pts) <= 1e-14 * size * size) continue;
                result.Add(face);
            }
            mesh.F.Clear(); mesh.F.AddRange(result);
            return before - mesh.F.Count;
        }
    }
}
