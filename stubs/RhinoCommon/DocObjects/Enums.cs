// Stand-in for the host's API (RhinoCommon): enums and small types of Rhino.DocObjects.
using System;

namespace Rhino.DocObjects
{
    [Flags]
    public enum ObjectType : uint
    {
        None = 0,
        Point = 1,
        PointSet = 2,
        Curve = 4,
        Surface = 8,
        Brep = 0x10,
        Mesh = 0x20,
        Light = 0x100,
        Annotation = 0x200,
        InstanceDefinition = 0x800,
        InstanceReference = 0x1000,
        TextDot = 0x2000,
        Grip = 0x4000,
        Detail = 0x8000,
        Hatch = 0x10000,
        MorphControl = 0x20000,
        SubD = 0x40000,
        BrepLoop = 0x80000,
        PolysrfFilter = 0x200000,
        EdgeFilter = 0x400000,
        PolyedgeFilter = 0x800000,
        MeshVertex = 0x1000000,
        MeshEdge = 0x2000000,
        MeshFace = 0x4000000,
        Cage = 0x8000000,
        Phantom = 0x10000000,
        ClipPlane = 0x20000000,
        Extrusion = 0x40000000,
        AnyObject = 0xFFFFFFFF
    }

    public enum ObjectMode { Normal = 0, Hidden = 1, Locked = 2, InstanceDefinitionObject = 3 }
    public enum ActiveSpace { None = 0, ModelSpace = 1, PageSpace = 2 }
    public enum ObjectColorSource { ColorFromLayer = 0, ColorFromObject = 1, ColorFromMaterial = 2, ColorFromParent = 3 }
    public enum ObjectMaterialSource { MaterialFromLayer = 0, MaterialFromObject = 1, MaterialFromParent = 3 }
    public enum InstanceDefinitionUpdateType { Static = 0, Embedded = 1, LinkedAndEmbedded = 2, Linked = 3 }
    public enum InstanceDefinitionArchiveFileStatus
    {
        NotALinkedInstanceDefinition = -3, LinkedFileNotReadable = -2, LinkedFileNotFound = -1,
        LinkedFileIsUpToDate = 0, LinkedFileIsNewer = 1, LinkedFileIsOlder = 2, LinkedFileIsDifferent = 3
    }

    /// <summary>A font face, by name.</summary>
    public class Font
    {
        public Font(string familyName) { FaceName = familyName ?? "Arial"; }
        public string FaceName { get; }
        public override string ToString() => FaceName;
    }

    /// <summary>A material of the document's material table.</summary>
    public class Material
    {
        public string Name { get; set; } = "";
    }

    /// <summary>An annotation style: only the text height is kept.</summary>
    public class DimensionStyle
    {
        public Guid Id { get; internal set; } = Guid.NewGuid();
        public double TextHeight { get; set; } = 1.0;
    }
}
