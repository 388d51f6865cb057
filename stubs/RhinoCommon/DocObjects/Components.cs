// Stand-in for the host's API (RhinoCommon): layers, groups and block (instance) definitions.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Rhino.DocObjects
{
    public class Layer : ModelComponent
    {
        public Layer() { Id = Guid.NewGuid(); }

        internal RhinoDoc Document;
        public int Index { get; internal set; } = -1;
        public string Name { get; set; } = "";
        public Guid ParentLayerId { get; set; }
        public Color Color { get; set; } = Color.Black;
        bool visible = true;

        /// <summary>On or off; the current layer stays on, as in Rhino.</summary>
        public bool IsVisible
        {
            get => visible;
            set { if (value || Document == null || Document.Layers.CurrentLayerIndex != Index) visible = value; }
        }
        public bool IsLocked { get; set; }
        public bool IsDeleted { get; internal set; }
        public bool IsReference => false;
        public bool IsValid => !string.IsNullOrEmpty(Name) && !IsDeleted;

        public string FullPath
        {
            get
            {
                var parent = ParentLayerId == Guid.Empty ? null : Document?.Layers.FindId(ParentLayerId);
                return parent == null ? Name : parent.FullPath + "::" + Name;
            }
        }

        internal Layer Copy() => new Layer { Id = Id, Document = Document, Index = Index, Name = Name, ParentLayerId = ParentLayerId, Color = Color, visible = visible, IsLocked = IsLocked, IsDeleted = IsDeleted };

        internal void SetFrom(Layer other)
        {
            Name = other.Name; ParentLayerId = other.ParentLayerId; Color = other.Color;
            visible = other.visible; IsLocked = other.IsLocked; IsDeleted = other.IsDeleted;
        }

        public override string ToString() => FullPath;
    }

    public class Group : ModelComponent
    {
        internal Group(int index, string name) { Index = index; Name = name; Id = Guid.NewGuid(); }
        public int Index { get; }
        public string Name { get; internal set; }
        public bool IsDeleted { get; internal set; }
        public override string ToString() => Name;
    }

    public class InstanceDefinition : ModelComponent
    {
        internal InstanceDefinition(RhinoDoc doc, int index) { Document = doc; Index = index; Id = Guid.NewGuid(); }

        internal RhinoDoc Document;
        internal List<RhinoObject> Members = new List<RhinoObject>();
        public int Index { get; }
        public string Name { get; internal set; }
        public string Description { get; internal set; } = "";
        public bool IsDeleted { get; internal set; }
        public bool IsReference => false;
        public InstanceDefinitionUpdateType UpdateType { get; internal set; } = InstanceDefinitionUpdateType.Static;
        public string SourceArchive { get; internal set; } = "";
        public InstanceDefinitionArchiveFileStatus ArchiveFileStatus =>
            UpdateType == InstanceDefinitionUpdateType.Static ? InstanceDefinitionArchiveFileStatus.NotALinkedInstanceDefinition
            : System.IO.File.Exists(SourceArchive) ? InstanceDefinitionArchiveFileStatus.LinkedFileIsUpToDate
            : InstanceDefinitionArchiveFileStatus.LinkedFileNotFound;
        public int ObjectCount => Members.Count;

        public RhinoObject[] GetObjects() => Members.ToArray();

        /// <summary>Instances of this definition: 0 in the model, 1 in the model and in other definitions, 2 only in other definitions.</summary>
        public InstanceObject[] GetReferences(int whereToLook)
        {
            var result = new List<InstanceObject>();
            bool Refers(RhinoObject o) => o is InstanceObject io && !o.IsDeleted && ((Rhino.Geometry.InstanceReferenceGeometry)io.Geometry).ParentIdefId == Id;
            if (whereToLook != 2)
                result.AddRange(Document.Objects.AllObjects().Where(Refers).Cast<InstanceObject>());
            if (whereToLook != 0)
                foreach (var idef in Document.InstanceDefinitions.Where(d => d != this))
                    result.AddRange(idef.Members.Where(Refers).Cast<InstanceObject>());
            return result.ToArray();
        }

        public override string ToString() => Name;
    }
}
