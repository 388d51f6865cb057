// Stand-in for the host's API (RhinoCommon): the stand-in's own binary format for geometry (a type tag, then the data).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    internal static class GeometryIO
    {
        enum Tag : byte { Null, Point, LineCurve, PolylineCurve, NurbsCurve, Mesh, Brep, PlaneSurface, Extrusion, TextEntity, Hatch, InstanceReference, TextDot }

        public static void Write(BinaryWriter w, GeometryBase g)
        {
            switch (g)
            {
                case null: w.Write((byte)Tag.Null); break;
                case Point p: w.Write((byte)Tag.Point); Pt(w, p.Location); break;
                case LineCurve c: w.Write((byte)Tag.LineCurve); Pts(w, c.P); break;
                case PolylineCurve c: w.Write((byte)Tag.PolylineCurve); Pts(w, c.P); break;
                case NurbsCurve c:
                    w.Write((byte)Tag.NurbsCurve); w.Write(c.Degree); Pts(w, c.Cv);
                    foreach (double x in c.Weights) w.Write(x);
                    break;
                case Mesh m:
                    w.Write((byte)Tag.Mesh); Pts(w, m.V);
                    w.Write(m.F.Count);
                    foreach (var f in m.F) { w.Write(f.A); w.Write(f.B); w.Write(f.C); w.Write(f.D); }
                    w.Write(m.N.Count);
                    foreach (var n in m.N) Vec(w, n);
                    break;
                case Brep b:
                    w.Write((byte)Tag.Brep); w.Write(b.Polys.Count);
                    foreach (var f in b.Polys) Pts(w, f);
                    break;
                case PlaneSurface s:
                    w.Write((byte)Tag.PlaneSurface); Pln(w, s.Plane);
                    w.Write(s.Width.T0); w.Write(s.Width.T1); w.Write(s.Height.T0); w.Write(s.Height.T1);
                    break;
                case Extrusion e:
                    w.Write((byte)Tag.Extrusion); Pts(w, e.Profile); Pt(w, e.Path.From); Pt(w, e.Path.To); w.Write(e.Capped);
                    break;
                case TextEntity t:
                    w.Write((byte)Tag.TextEntity); w.Write(t.PlainText ?? ""); w.Write(t.Font?.FaceName ?? "");
                    Pln(w, t.Plane); w.Write(t.TextHeight); w.Write(t.DimensionStyleId.ToByteArray());
                    break;
                case Hatch h:
                    w.Write((byte)Tag.Hatch); w.Write(h.Loops.Count);
                    foreach (var l in h.Loops) Pts(w, l);
                    break;
                case InstanceReferenceGeometry r:
                    w.Write((byte)Tag.InstanceReference); w.Write(r.ParentIdefId.ToByteArray());
                    foreach (double x in r.Xform.ToArray()) w.Write(x);
                    break;
                case TextDot d: w.Write((byte)Tag.TextDot); w.Write(d.Text ?? ""); Pt(w, d.Point); break;
                default: throw new NotSupportedException("No file format for " + g.GetType().Name);
            }
        }

        public static GeometryBase Read(BinaryReader r)
        {
            var tag = (Tag)r.ReadByte();
            switch (tag)
            {
                case Tag.Null: return null;
                case Tag.Point: return new Point(Pt(r));
                case Tag.LineCurve: { var p = Pts(r); return new LineCurve(p[0], p[p.Count - 1]); }
                case Tag.PolylineCurve: return new PolylineCurve(Pts(r));
                case Tag.NurbsCurve:
                    {
                        int degree = r.ReadInt32();
                        var p = Pts(r);
                        return new NurbsCurve(degree, p, p.Select(_ => r.ReadDouble()).ToList());
                    }
                case Tag.Mesh:
                    {
                        var m = new Mesh();
                        m.V.AddRange(Pts(r));
                        int nf = r.ReadInt32();
                        for (int i = 0; i < nf; i++) m.F.Add(new MeshFace(r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadInt32()));
                        int nn = r.ReadInt32();
                        for (int i = 0; i < nn; i++) m.N.Add(Vec(r));
                        return m;
                    }
                case Tag.Brep:
                    {
                        int n = r.ReadInt32();
                        var faces = new List<List<Point3d>>();
                        for (int i = 0; i < n; i++) faces.Add(Pts(r));
                        return new Brep(faces);
                    }
                case Tag.PlaneSurface:
                    {
                        var pl = Pln(r);
                        return new PlaneSurface(pl, new Interval(r.ReadDouble(), r.ReadDouble()), new Interval(r.ReadDouble(), r.ReadDouble()));
                    }
                case Tag.Extrusion:
                    {
                        var profile = Pts(r);
                        var path = new Line(Pt(r), Pt(r));
                        return new Extrusion(profile, path, r.ReadBoolean());
                    }
                case Tag.TextEntity:
                    {
                        string text = r.ReadString(), face = r.ReadString();
                        return new TextEntity
                        {
                            PlainText = text, Font = new Font(face.Length > 0 ? face : null), Plane = Pln(r),
                            TextHeight = r.ReadDouble(), DimensionStyleId = new Guid(r.ReadBytes(16))
                        };
                    }
                case Tag.Hatch:
                    {
                        int n = r.ReadInt32();
                        var loops = new List<Point3d[]>();
                        for (int i = 0; i < n; i++) loops.Add(Pts(r).ToArray());
                        return new Hatch(loops);
                    }
                case Tag.InstanceReference:
                    {
                        var id = new Guid(r.ReadBytes(16));
                        var m = new double[16];
                        for (int i = 0; i < 16; i++) m[i] = r.ReadDouble();
                        return new InstanceReferenceGeometry(id, Transform.FromArray(m));
                    }
                case Tag.TextDot: { string text = r.ReadString(); return new TextDot(text, Pt(r)); }
                default: throw new InvalidDataException("Unknown geometry tag " + (byte)tag);
            }
        }

        static void Pt(BinaryWriter w, Point3d p) { w.Write(p.X); w.Write(p.Y); w.Write(p.Z); }
        static void Vec(BinaryWriter w, Vector3d v) { w.Write(v.X); w.Write(v.Y); w.Write(v.Z); }
        static void Pts(BinaryWriter w, IList<Point3d> pts) { w.Write(pts.Count); foreach (var p in pts) Pt(w, p); }
        static void Pln(BinaryWriter w, Plane p) { Pt(w, p.Origin); Vec(w, p.XAxis); Vec(w, p.YAxis); Vec(w, p.ZAxis); }

        static Point3d Pt(BinaryReader r) => new Point3d(r.ReadDouble(), r.ReadDouble(), r.ReadDouble());
        static Vector3d Vec(BinaryReader r) => new Vector3d(r.ReadDouble(), r.ReadDouble(), r.ReadDouble());
        static List<Point3d> Pts(BinaryReader r) { int n = r.ReadInt32(); var l = new List<Point3d>(n); for (int i = 0; i < n; i++) l.Add(Pt(r)); return l; }
        static Plane Pln(BinaryReader r) => Plane.Raw(Pt(r), Vec(r), Vec(r), Vec(r));
    }
}
