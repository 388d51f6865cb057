// Stand-in for the host's API (RhinoCommon): GeometryBase and the simple geometry types Point, TextDot, TextEntity, Hatch, InstanceReferenceGeometry.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using XForm = Rhino.Geometry.Transform;

namespace Rhino.Geometry
{
    public abstract class GeometryBase : IDisposable
    {
        public abstract ObjectType ObjectType { get; }
        public abstract bool IsValid { get; }
        /// <summary>A deep copy.</summary>
        public abstract GeometryBase Duplicate();
        public abstract bool Transform(XForm xform);
        /// <summary>The points whose hull is the object: every bounding box is theirs (exact for this faceted kernel).</summary>
        internal abstract IEnumerable<Point3d> BoxPoints();

        /// <summary>The world-aligned box (the same whether accurate or not: the kernel's boxes are exact).</summary>
        public BoundingBox GetBoundingBox(bool accurate) => BoundingBox.Of(BoxPoints());

        /// <summary>The box aligned to a plane, as a world Box.</summary>
        public bool GetBoundingBox(Plane plane, out Box worldBox)
        {
            worldBox = plane.IsValid ? Box.FromPoints(plane, BoxPoints()) : default;
            return worldBox.IsValid;
        }

        public virtual bool MakeDeformable() => true;
        public void Dispose() { }
    }

    public class Point : GeometryBase
    {
        public Point(Point3d location) { Location = location; }
        public Point3d Location { get; set; }
        public override ObjectType ObjectType => ObjectType.Point;
        public override bool IsValid => Location.IsValid;
        public override GeometryBase Duplicate() => new Point(Location);
        public override bool Transform(XForm xform) { Location = xform.Apply(Location); return true; }
        internal override IEnumerable<Point3d> BoxPoints() { yield return Location; }
        public override string ToString() => "Point (" + Location + ")";
    }

    public class TextDot : GeometryBase
    {
        public TextDot(string text, Point3d location) { Text = text ?? ""; Point = location; }
        public string Text { get; set; }
        public Point3d Point { get; set; }
        public override ObjectType ObjectType => ObjectType.TextDot;
        public override bool IsValid => Point.IsValid;
        public override GeometryBase Duplicate() => new TextDot(Text, Point);
        public override bool Transform(XForm xform) { Point = xform.Apply(Point); return true; }
        internal override IEnumerable<Point3d> BoxPoints() { yield return Point; }
        public override string ToString() => "Text dot \"" + Text + "\"";
    }

    /// <summary>A text annotation laid out from its plane's origin along the X-axis, lines going down the Y-axis,
    /// sized with fixed per-character widths (a proportional sans-serif estimate).</summary>
    public class TextEntity : GeometryBase
    {
        public string PlainText { get; set; } = "";
        public Font Font { get; set; } = new Font("Arial");
        public Plane Plane { get; set; } = Plane.WorldXY;
        public double TextHeight { get; set; } = 1.0;
        public Guid DimensionStyleId { get; set; }

        public override ObjectType ObjectType => ObjectType.Annotation;
        public override bool IsValid => Plane.IsValid && TextHeight > 0 && !string.IsNullOrEmpty(PlainText);

        public override GeometryBase Duplicate() => new TextEntity
        {
            PlainText = PlainText, Font = Font, Plane = Plane, TextHeight = TextHeight, DimensionStyleId = DimensionStyleId
        };

        /// <summary>Moves the text plane; the text height is kept.</summary>
        public override bool Transform(XForm xform)
        {
            var p = Plane;
            if (!p.Transform(xform)) return false;
            Plane = p;
            return true;
        }

        /// <summary>Moves the text plane and scales the text height by the transform's scale along the text's Y-axis.</summary>
        public bool Transform(XForm transform, DimensionStyle dimstyle)
        {
            double scale = transform.ApplyVector(Plane.YAxis).Length;
            if (!Transform(transform)) return false;
            if (scale > 0 && Num.Ok(scale)) TextHeight *= scale;
            return true;
        }

        static double CharWidth(char c)
        {
            if ("iljI.,:;'|!`".IndexOf(c) >= 0) return 0.28;
            if (c == ' ' || "ftr()[]{}-/\\".IndexOf(c) >= 0) return 0.34;
            if ("mwMW@".IndexOf(c) >= 0) return 0.9;
            if (char.IsUpper(c)) return 0.7;
            return char.IsDigit(c) ? 0.56 : char.IsLetter(c) && c > 0x2E80 ? 1.0 : 0.56;
        }

        internal override IEnumerable<Point3d> BoxPoints()
        {
            string[] lines = (PlainText ?? "").Replace("\r\n", "\n").Split('\n');
            double width = lines.Max(l => l.Sum(CharWidth)) * TextHeight;
            double height = TextHeight * (1 + 1.6 * (lines.Length - 1));
            var p = Plane;
            return new[] { p.PointAt(0, 0), p.PointAt(width, 0), p.PointAt(width, height), p.PointAt(0, height) };
        }

        public override string ToString() => "Text \"" + PlainText + "\"";
    }

    /// <summary>A hatch: closed planar boundary loops.</summary>
    public class Hatch : GeometryBase
    {
        internal readonly List<Point3d[]> Loops;
        internal Hatch(IEnumerable<Point3d[]> loops) { Loops = loops.Select(l => (Point3d[])l.Clone()).ToList(); }
        public override ObjectType ObjectType => ObjectType.Hatch;
        public override bool IsValid => Loops.Count > 0 && Loops.All(l => l.Length >= 3 && l.All(p => p.IsValid));
        public override GeometryBase Duplicate() => new Hatch(Loops);
        public override bool Transform(XForm xform)
        {
            foreach (var l in Loops) for (int i = 0; i < l.Length; i++) l[i] = xform.Apply(l[i]);
            return true;
        }
        internal override IEnumerable<Point3d> BoxPoints() => Loops.SelectMany(l => l);
        public override string ToString() => "Hatch (" + Loops.Count + (Loops.Count == 1 ? " loop)" : " loops)");
    }

    /// <summary>A block instance: a definition id and the transform placing the definition's geometry.</summary>
    public class InstanceReferenceGeometry : GeometryBase
    {
        /// <summary>Set by the document stand-in: the geometry of an instance definition by id (nested references are resolved recursively).
        /// Without it, an instance's bounding box is its insertion point.</summary>
        internal static Func<Guid, IEnumerable<GeometryBase>> DefinitionGeometry = null;

        public InstanceReferenceGeometry(Guid instanceDefinitionId, XForm transform) { ParentIdefId = instanceDefinitionId; Xform = transform; }
        public Guid ParentIdefId { get; }
        public XForm Xform { get; private set; }
        public override ObjectType ObjectType => ObjectType.InstanceReference;
        public override bool IsValid => Xform.IsValid && ParentIdefId != Guid.Empty;
        public override GeometryBase Duplicate() => new InstanceReferenceGeometry(ParentIdefId, Xform);
        public override bool Transform(XForm xform) { Xform = xform * Xform; return true; }

        internal override IEnumerable<Point3d> BoxPoints()
        {
            var parts = DefinitionGeometry?.Invoke(ParentIdefId)?.Where(g => g != null).ToList();
            if (parts == null || parts.Count == 0) return new[] { Xform.Apply(Point3d.Origin) };
            var x = Xform;
            return parts.SelectMany(g => g.BoxPoints()).Select(p => x.Apply(p)).ToList();
        }

        public override string ToString() => "Block instance (" + ParentIdefId + ")";
    }
}
