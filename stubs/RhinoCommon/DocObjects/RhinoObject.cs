// Stand-in for the host's API (RhinoCommon): document objects, their attributes and references to them.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects.Custom;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public abstract class ModelComponent
    {
        public Guid Id { get; internal set; }
    }

    public class RhinoObject : ModelComponent
    {
        static uint nextSerial = 1;
        ObjectAttributes attributes;
        internal ObjectAttributes committed;
        internal GeometryBase geometry;

        internal RhinoObject(GeometryBase geometry, ObjectAttributes attributes)
        {
            RuntimeSerialNumber = nextSerial++;
            Geometry = geometry;
            this.attributes = attributes ?? new ObjectAttributes();
            committed = this.attributes.Duplicate(shareUserData: true);
        }

        internal static RhinoObject Create(GeometryBase geometry, ObjectAttributes attributes, RhinoDoc doc)
        {
            RhinoObject o;
            switch (geometry)
            {
                case InstanceReferenceGeometry _: o = new InstanceObject(geometry, attributes); break;
                case Brep _: o = new BrepObject(geometry, attributes); break;
                case Extrusion _: o = new ExtrusionObject(geometry, attributes); break;
                case Surface _: o = new SurfaceObject(geometry, attributes); break;
                case Mesh _: o = new MeshObject(geometry, attributes); break;
                case Curve _: o = new CurveObject(geometry, attributes); break;
                case Rhino.Geometry.Point _: o = new PointObject(geometry, attributes); break;
                case TextEntity _: o = new TextObject(geometry, attributes); break;
                default: o = new RhinoObject(geometry, attributes); break;
            }
            o.Document = doc;
            return o;
        }

        public uint RuntimeSerialNumber { get; private set; }
        public RhinoDoc Document { get; internal set; }
        /// <summary>A copy for a document object or block member, as Rhino hands out: changes reach the document through Replace or ModifyGeometry.</summary>
        public GeometryBase Geometry
        {
            get => IsInstanceDefinitionGeometry || Document?.Objects.FindId(Id) == this ? geometry?.Duplicate() : geometry;
            internal set => geometry = value;
        }
        public ObjectType ObjectType => geometry?.ObjectType ?? ObjectType.None;
        public ObjectAttributes Attributes
        {
            get => attributes;
            set => attributes = value ?? new ObjectAttributes();
        }
        public bool IsDeleted { get; internal set; }
        public bool IsInstanceDefinitionGeometry { get; internal set; }
        internal InstanceDefinition OwnerDefinition;
        public bool IsHidden => committed.Mode == ObjectMode.Hidden;
        public bool IsLocked => committed.Mode == ObjectMode.Locked;
        public bool IsNormal => committed.Mode == ObjectMode.Normal;
        public bool IsSelectable => !IsDeleted && IsNormal && Document != null && !IsInstanceDefinitionGeometry && Document.Layers.IsVisibleAndEditable(committed.LayerIndex);
        internal bool selected;
        internal readonly HashSet<int> selectedParts = new HashSet<int>();

        /// <summary>0: not selected; 2: selected; 3: some sub-objects selected.</summary>
        public int IsSelected(bool checkSubObjects)
        {
            if (selected) return 2;
            return checkSubObjects && selectedParts.Count > 0 ? 3 : 0;
        }

        public int Select(bool on) => Select(on, true);

        public int Select(bool on, bool syncHighlight)
        {
            if (Document == null) return 0;
            return Document.Objects.Select(Id, on) ? (on ? 1 : 0) : 0;
        }

        public ComponentIndex[] GetSelectedSubObjects() =>
            selectedParts.OrderBy(i => i).Select(i => new ComponentIndex(ComponentIndexType.InstanceDefinitionPart, i)).ToArray();

        /// <summary>Applies the changes made to <see cref="Attributes"/>.</summary>
        public bool CommitChanges()
        {
            if (Document == null || IsDeleted || IsInstanceDefinitionGeometry)
            {
                committed = attributes.Duplicate();
                return true;
            }
            return Document.Objects.ApplyAttributes(this, attributes.Duplicate(shareUserData: true));
        }

        internal void SetCommitted(ObjectAttributes value)
        {
            committed = value;
            attributes = value.Duplicate(shareUserData: true);
        }

        public GeometryBase DuplicateGeometry() => geometry?.Duplicate();

        public int[] GetGroupList() => committed.GetGroupList();

        /// <summary>An instance's definition members, placed with its transform; none for other objects.</summary>
        public virtual RhinoObject[] GetSubObjects() => Array.Empty<RhinoObject>();

        /// <summary>The stand-in has no material table: every object shows the default material.</summary>
        public Material GetMaterial(bool frontMaterial) => new Material();

        public BoundingBox GetBoundingBox() => geometry?.GetBoundingBox(true) ?? BoundingBox.Empty;

        internal RhinoObject CloneWith(GeometryBase geometry, ObjectAttributes attrs)
        {
            var o = Create(geometry, attrs, Document);
            o.Id = Id;
            return o;
        }
    }

    public class InstanceObject : RhinoObject
    {
        internal InstanceObject(GeometryBase g, ObjectAttributes a) : base(g, a) { }
        InstanceReferenceGeometry Reference => (InstanceReferenceGeometry)geometry;
        public Transform InstanceXform => Reference.Xform;
        public InstanceDefinition InstanceDefinition =>
            (OwnerDefinition?.Document ?? Document)?.InstanceDefinitions.FindId(Reference.ParentIdefId);

        public override RhinoObject[] GetSubObjects()
        {
            var idef = InstanceDefinition;
            if (idef == null) return Array.Empty<RhinoObject>();
            return idef.GetObjects().Select(member =>
            {
                var g = member.geometry.Duplicate();
                g.Transform(InstanceXform);
                var o = Create(g, member.Attributes.Duplicate(), Document);
                o.Id = member.Id;
                return o;
            }).ToArray();
        }
    }

    public class BrepObject : RhinoObject
    {
        internal BrepObject(GeometryBase g, ObjectAttributes a) : base(g, a) { }
        public Brep BrepGeometry => (Brep)geometry;
    }

    public class ExtrusionObject : RhinoObject
    {
        internal ExtrusionObject(GeometryBase g, ObjectAttributes a) : base(g, a) { }
    }

    public class SurfaceObject : RhinoObject
    {
        internal SurfaceObject(GeometryBase g, ObjectAttributes a) : base(g, a) { }
    }

    public class MeshObject : RhinoObject
    {
        internal MeshObject(GeometryBase g, ObjectAttributes a) : base(g, a) { }
        public Mesh MeshGeometry => (Mesh)geometry;
    }

    public class CurveObject : RhinoObject
    {
        internal CurveObject(GeometryBase g, ObjectAttributes a) : base(g, a) { }
    }

    public class PointObject : RhinoObject
    {
        internal PointObject(GeometryBase g, ObjectAttributes a) : base(g, a) { }
    }

    public class TextObject : RhinoObject
    {
        internal TextObject(GeometryBase g, ObjectAttributes a) : base(g, a) { }
    }

    /// <summary>A light of the document's light table.</summary>
    public class LightObject : RhinoObject
    {
        internal LightObject(GeometryBase g, ObjectAttributes a) : base(g, a) { }
    }

    public class ObjectAttributes
    {
        readonly List<int> groups = new List<int>();
        readonly NameValueCollection userStrings = new NameValueCollection();

        public ObjectAttributes() { UserData = new UserDataList(this); }

        public Guid ObjectId { get; internal set; }
        public string Name { get; set; } = "";
        public int LayerIndex { get; set; }
        public ObjectMode Mode { get; set; }
        public ActiveSpace Space { get; set; } = ActiveSpace.ModelSpace;
        public ObjectColorSource ColorSource { get; set; }
        public Color ObjectColor { get; set; } = Color.Black;
        public ObjectMaterialSource MaterialSource { get; set; }
        public int MaterialIndex { get; set; } = -1;
        public UserDataList UserData { get; }
        public int GroupCount => groups.Count;

        public int[] GetGroupList() => groups.Count == 0 ? null : groups.ToArray();
        public void AddToGroup(int groupIndex) { if (groupIndex >= 0 && !groups.Contains(groupIndex)) groups.Add(groupIndex); }
        public void RemoveFromGroup(int groupIndex) => groups.Remove(groupIndex);
        public void RemoveFromAllGroups() => groups.Clear();

        public NameValueCollection GetUserStrings() => new NameValueCollection(userStrings);
        public string GetUserString(string key) => userStrings[key];
        public bool SetUserString(string key, string value)
        {
            if (string.IsNullOrEmpty(key)) return false;
            if (value == null) userStrings.Remove(key); else userStrings[key] = value;
            return true;
        }
        public bool DeleteUserString(string key) { bool had = userStrings[key] != null; userStrings.Remove(key); return had; }

        /// <summary>Lets the user data follow a transformation of the object.</summary>
        public bool Transform(Transform xform)
        {
            foreach (var data in UserData) data.OnTransform(xform, true);
            return true;
        }

        public ObjectAttributes Duplicate() => Duplicate(false);

        internal ObjectAttributes Duplicate(bool shareUserData)
        {
            var copy = new ObjectAttributes
            {
                ObjectId = ObjectId, Name = Name, LayerIndex = LayerIndex, Mode = Mode, Space = Space,
                ColorSource = ColorSource, ObjectColor = ObjectColor, MaterialSource = MaterialSource, MaterialIndex = MaterialIndex,
            };
            copy.groups.AddRange(groups);
            copy.userStrings.Add(userStrings);
            foreach (var data in UserData)
                copy.UserData.Attach(shareUserData ? data : data.Copy());
            return copy;
        }

        /// <summary>True when both hold the same values (user data compared by identity).</summary>
        internal bool SameAs(ObjectAttributes other) =>
            Name == other.Name && LayerIndex == other.LayerIndex && Mode == other.Mode && Space == other.Space &&
            ColorSource == other.ColorSource && ObjectColor.ToArgb() == other.ObjectColor.ToArgb() &&
            MaterialSource == other.MaterialSource && MaterialIndex == other.MaterialIndex &&
            groups.SequenceEqual(other.groups) &&
            userStrings.AllKeys.Length == other.userStrings.AllKeys.Length &&
            userStrings.AllKeys.All(k => userStrings[k] == other.userStrings[k]) &&
            UserData.Select(d => d.ClassId).SequenceEqual(other.UserData.Select(d => d.ClassId));
    }

    /// <summary>A reference to a document object (or to a part of an instance).</summary>
    public class ObjRef : IDisposable
    {
        readonly RhinoObject knownObject;

        public ObjRef(Guid id) { ObjectId = id; }
        public ObjRef(RhinoObject rhinoObject) { knownObject = rhinoObject; ObjectId = rhinoObject?.Id ?? Guid.Empty; }
        internal ObjRef(RhinoObject rhinoObject, ComponentIndex part) : this(rhinoObject) { GeometryComponentIndex = part; }

        public Guid ObjectId { get; }
        public ComponentIndex GeometryComponentIndex { get; } = ComponentIndex.Unset;

        public RhinoObject Object()
        {
            if (knownObject != null && (knownObject.Document == null || !knownObject.IsDeleted)) return knownObject;
            return RhinoDoc.ActiveDoc.Objects.FindId(ObjectId);
        }
        public GeometryBase Geometry() => Object()?.Geometry;
        public Curve Curve() => Geometry() as Curve;
        public Mesh Mesh() => Geometry() as Mesh;
        public Brep Brep() => Geometry() switch { Brep b => b, Extrusion e => e.ToBrep(), Surface s => s.ToBrep(), _ => null };
        public void Dispose() { }
    }

    public class ObjectEnumeratorSettings
    {
        public bool NormalObjects { get; set; } = true;
        public bool LockedObjects { get; set; } = true;
        public bool HiddenObjects { get; set; }
        public bool DeletedObjects { get; set; }
        public bool ActiveObjects { get; set; } = true;
        public bool ReferenceObjects { get; set; } = true;
        public bool IncludeLights { get; set; }
        public bool IncludeGrips { get; set; }
        public bool IncludePhantoms { get; set; }
        public bool SelectedObjectsFilter { get; set; }
        public bool VisibleFilter { get; set; }
        public int LayerIndexFilter { get; set; } = -1;
        public ObjectType ObjectTypeFilter { get; set; } = ObjectType.AnyObject;
        public Rhino.Display.RhinoViewport ViewportFilter { get; set; }

        internal bool Accepts(RhinoObject o, RhinoDoc doc)
        {
            if (o.IsDeleted && !DeletedObjects) return false;
            if (!o.IsDeleted && !ActiveObjects) return false;
            if (o.IsHidden ? !HiddenObjects : o.IsLocked ? !LockedObjects : !NormalObjects) return false;
            if (o is LightObject && !IncludeLights) return false;
            if ((o.ObjectType & ObjectTypeFilter) == 0) return false;
            if (LayerIndexFilter >= 0 && o.Attributes.LayerIndex != LayerIndexFilter) return false;
            if (SelectedObjectsFilter && o.IsSelected(false) == 0) return false;
            if (VisibleFilter && (o.IsHidden || !doc.Layers.IsVisible(o.Attributes.LayerIndex))) return false;
            return true;
        }
    }

    #region event args
    public class RhinoObjectEventArgs : EventArgs
    {
        internal RhinoObjectEventArgs(RhinoObject o) { TheObject = o; }
        public RhinoObject TheObject { get; }
        public Guid ObjectId => TheObject.Id;
    }

    public class RhinoObjectSelectionEventArgs : EventArgs
    {
        internal RhinoObjectSelectionEventArgs(RhinoDoc doc, RhinoObject[] objects) { Document = doc; RhinoObjects = objects; }
        public RhinoDoc Document { get; }
        public RhinoObject[] RhinoObjects { get; }
    }

    public class RhinoDeselectAllObjectsEventArgs : EventArgs { }

    public class RhinoReplaceObjectEventArgs : EventArgs
    {
        internal RhinoReplaceObjectEventArgs(RhinoDoc doc, RhinoObject newObject) { Document = doc; NewRhinoObject = newObject; }
        public RhinoDoc Document { get; }
        public Guid ObjectId => NewRhinoObject.Id;
        public RhinoObject NewRhinoObject { get; }
    }

    public class RhinoModifyObjectAttributesEventArgs : EventArgs
    {
        internal RhinoModifyObjectAttributesEventArgs(RhinoDoc doc, RhinoObject o, ObjectAttributes newA)
        { Document = doc; RhinoObject = o; NewAttributes = newA; }
        public RhinoDoc Document { get; }
        public RhinoObject RhinoObject { get; }
        public ObjectAttributes NewAttributes { get; }
    }
    #endregion
}
