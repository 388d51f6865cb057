// Stand-in for the host's API (RhinoCommon): the document's object table. Every change raises its
// document event and records how to undo it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable : IEnumerable<RhinoObject>
    {
        static uint nextId = 1;
        readonly RhinoDoc doc;
        readonly List<RhinoObject> active = new List<RhinoObject>();
        readonly List<RhinoObject> deleted = new List<RhinoObject>();

        internal ObjectTable(RhinoDoc doc) { this.doc = doc; }

        /// <summary>The stand-in numbers its ids, so that typed input can name them: 00000001-0000-4000-8000-000000000000 ...</summary>
        internal static Guid NewId() => new Guid($"{nextId++:x8}-0000-4000-8000-000000000000");

        /// <summary>Keeps new ids clear of the ids read from a file.</summary>
        internal static void ReserveId(Guid id)
        {
            var text = id.ToString("D");
            if (text.EndsWith("-0000-4000-8000-000000000000") && uint.TryParse(text.Substring(0, 8), System.Globalization.NumberStyles.HexNumber, null, out uint n) && n >= nextId)
                nextId = n + 1;
        }

        public int Count => active.Count;

        internal IEnumerable<RhinoObject> AllObjects() => active;

        #region lookup
        public RhinoObject FindId(Guid id) => active.FirstOrDefault(o => o.Id == id);

        [Obsolete("Use FindId")]
        public RhinoObject Find(Guid id) => FindId(id);

        public RhinoObject[] FindByLayer(Layer layer) => layer == null ? new RhinoObject[0] : active.Where(o => o.Attributes.LayerIndex == layer.Index).ToArray();

        public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips) =>
            active.Where(o => o.IsSelected(false) != 0 && (includeLights || !(o is LightObject))).ToList();

        public IEnumerable<RhinoObject> GetObjectList(ObjectEnumeratorSettings settings) =>
            (settings.DeletedObjects ? active.Concat(deleted) : active).Where(o => settings.Accepts(o, doc)).ToList();

        public IEnumerable<RhinoObject> GetObjectList(ObjectType typeFilter) =>
            GetObjectList(new ObjectEnumeratorSettings { ObjectTypeFilter = typeFilter });

        public IEnumerable<T> GetObjectsByType<T>(ObjectEnumeratorSettings settings) where T : RhinoObject =>
            GetObjectList(settings).OfType<T>().ToList();

        public IEnumerator<RhinoObject> GetEnumerator() => GetObjectList(new ObjectEnumeratorSettings()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        RhinoObject Resolve(ObjRef objref) => objref == null ? null : FindId(objref.ObjectId) ?? objref.Object();
        #endregion

        #region adding
        internal Guid AddObject(RhinoObject o)
        {
            if (o.Id == Guid.Empty || FindId(o.Id) != null) o.Id = NewId();
            o.Document = doc;
            o.IsDeleted = false;
            o.Attributes.ObjectId = o.Id;
            o.committed.ObjectId = o.Id;
            if (doc.Layers.FindIndex(o.Attributes.LayerIndex) == null) o.Attributes.LayerIndex = o.committed.LayerIndex = doc.Layers.CurrentLayerIndex;
            active.Add(o);
            doc.RecordUndo("add", () => DeleteObject(o));
            doc.OnAdd(o);
            return o.Id;
        }

        /// <summary>Adds an object read from a file: its id kept, no undo, no event.</summary>
        internal void AddFromFile(RhinoObject o)
        {
            o.Document = doc;
            active.Add(o);
        }

        internal ObjectAttributes NewAttributes() => new ObjectAttributes { LayerIndex = doc.Layers.CurrentLayerIndex };

        public Guid Add(GeometryBase geometry) => Add(geometry, null);

        public Guid Add(GeometryBase geometry, ObjectAttributes attributes)
        {
            if (geometry == null || !geometry.IsValid) return Guid.Empty;
            if (geometry is InstanceReferenceGeometry irg && doc.InstanceDefinitions.FindId(irg.ParentIdefId) == null) return Guid.Empty;
            return AddObject(RhinoObject.Create(geometry.Duplicate(), attributes?.Duplicate() ?? NewAttributes(), doc));
        }

        public Guid AddPoint(Point3d point) => Add(new Point(point));
        public Guid AddBrep(Brep brep) => Add(brep);

        public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform) =>
            AddInstanceObject(instanceDefinitionIndex, instanceXform, null);

        public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform, ObjectAttributes attributes)
        {
            var idef = doc.InstanceDefinitions[instanceDefinitionIndex];
            if (idef == null || idef.IsDeleted || !instanceXform.IsValid) return Guid.Empty;
            return Add(new InstanceReferenceGeometry(idef.Id, instanceXform), attributes);
        }

        /// <summary>Adds a copy of the object (a document object or a block member) under a new id.</summary>
        public Guid Duplicate(RhinoObject source)
        {
            if (source == null) return Guid.Empty;
            var attributes = source.Attributes.Duplicate();
            if (source.IsInstanceDefinitionGeometry) attributes.Mode = ObjectMode.Normal;
            return AddObject(RhinoObject.Create(source.geometry.Duplicate(), attributes, doc));
        }
        #endregion

        #region transforming and replacing
        public Guid Transform(ObjRef objref, Transform xform, bool deleteOriginal) => Transform(Resolve(objref), xform, deleteOriginal);

        public Guid Transform(Guid objectId, Transform xform, bool deleteOriginal) => Transform(FindId(objectId) ?? FindMember(objectId), xform, deleteOriginal);

        /// <summary>Moves the object (same id) or adds a moved copy (new id).</summary>
        public Guid Transform(RhinoObject source, Transform xform, bool deleteOriginal)
        {
            if (source == null || !xform.IsValid) return Guid.Empty;
            var geometry = source.geometry.Duplicate();
            if (!geometry.Transform(xform)) return Guid.Empty;
            if (deleteOriginal && !source.IsInstanceDefinitionGeometry && FindId(source.Id) == source)
            {
                var attributes = source.Attributes.Duplicate(shareUserData: true);
                attributes.Transform(xform);
                return ReplaceObject(source, geometry, attributes) ? source.Id : Guid.Empty;
            }
            var copy = source.Attributes.Duplicate();
            copy.Transform(xform);
            if (source.IsInstanceDefinitionGeometry) copy.Mode = ObjectMode.Normal;
            return AddObject(RhinoObject.Create(geometry, copy, doc));
        }

        RhinoObject FindMember(Guid id) => doc.InstanceDefinitions.SelectMany(d => d.Members).FirstOrDefault(m => m.Id == id);

        internal bool ReplaceObject(RhinoObject old, GeometryBase geometry, ObjectAttributes attributes)
        {
            int i = active.IndexOf(old);
            if (i < 0 || geometry == null) return false;
            var replacement = old.CloneWith(geometry, attributes ?? old.Attributes.Duplicate(shareUserData: true));
            replacement.selected = old.selected;
            active[i] = replacement;
            old.IsDeleted = true;
            old.selected = false;
            doc.RecordUndo("replace", () => ReplaceBack(replacement, old));
            doc.OnReplace(replacement);
            return true;
        }

        void ReplaceBack(RhinoObject current, RhinoObject previous)
        {
            int i = active.IndexOf(current);
            if (i < 0) return;
            active[i] = previous;
            previous.IsDeleted = false;
            current.IsDeleted = true;
            doc.RecordUndo("replace", () => ReplaceBack(previous, current));
            doc.OnReplace(previous);
        }

        bool Replace(Guid id, GeometryBase geometry) => geometry != null && ReplaceObject(FindId(id), geometry.Duplicate(), null);

        public bool Replace(Guid objectId, Curve curve) => Replace(objectId, (GeometryBase)curve);
        public bool Replace(Guid objectId, Mesh mesh) => Replace(objectId, (GeometryBase)mesh);
        public bool Replace(ObjRef objref, Curve curve) => objref != null && Replace(objref.ObjectId, (GeometryBase)curve);

        /// <summary>Makes the instance refer to another definition, keeping its transform.</summary>
        public bool ReplaceInstanceObject(Guid objectId, int instanceDefinitionIndex)
        {
            var io = FindId(objectId) as InstanceObject;
            var idef = doc.InstanceDefinitions[instanceDefinitionIndex];
            return io != null && idef != null && !idef.IsDeleted &&
                ReplaceObject(io, new InstanceReferenceGeometry(idef.Id, io.InstanceXform), null);
        }
        #endregion

        #region attributes and modes
        /// <summary>Makes the given attributes the object's committed attributes (undoable, raises ModifyObjectAttributes).</summary>
        internal bool ApplyAttributes(RhinoObject o, ObjectAttributes attributes)
        {
            var old = o.committed;
            attributes.ObjectId = o.Id;
            if (old.SameAs(attributes) && o.Attributes.SameAs(attributes)) { o.SetCommitted(attributes); return true; }
            o.SetCommitted(attributes);
            if (attributes.Mode != ObjectMode.Normal) o.selected = false;
            doc.RecordUndo("attributes", () => ApplyAttributes(o, old));
            doc.OnModifyAttributes(o, attributes);
            return true;
        }

        public bool ModifyAttributes(ObjRef objref, ObjectAttributes newAttributes, bool quiet) => ModifyAttributes(Resolve(objref), newAttributes, quiet);
        public bool ModifyAttributes(Guid objectId, ObjectAttributes newAttributes, bool quiet) => ModifyAttributes(FindId(objectId), newAttributes, quiet);
        public bool ModifyAttributes(RhinoObject obj, ObjectAttributes newAttributes, bool quiet) =>
            obj != null && newAttributes != null && !obj.IsDeleted && ApplyAttributes(obj, newAttributes.Duplicate());

        bool SetMode(RhinoObject o, ObjectMode mode, Func<RhinoObject, bool> allowed)
        {
            if (o == null || o.IsDeleted || !allowed(o)) return false;
            var attributes = o.Attributes.Duplicate(shareUserData: true);
            attributes.Mode = mode;
            return ApplyAttributes(o, attributes);
        }

        public bool Hide(ObjRef objref, bool ignoreLayerMode) => Hide(Resolve(objref), ignoreLayerMode);
        public bool Hide(RhinoObject obj, bool ignoreLayerMode) => SetMode(obj, ObjectMode.Hidden, o => !o.IsHidden);
        public bool Show(ObjRef objref, bool ignoreLayerMode) => Show(Resolve(objref), ignoreLayerMode);
        public bool Show(Guid objectId, bool ignoreLayerMode) => Show(FindId(objectId), ignoreLayerMode);
        public bool Show(RhinoObject obj, bool ignoreLayerMode) => SetMode(obj, ObjectMode.Normal, o => o.IsHidden);
        public bool Lock(ObjRef objref, bool ignoreLayerMode) => Lock(Resolve(objref), ignoreLayerMode);
        public bool Lock(Guid objectId, bool ignoreLayerMode) => Lock(FindId(objectId), ignoreLayerMode);
        public bool Lock(RhinoObject obj, bool ignoreLayerMode) => SetMode(obj, ObjectMode.Locked, o => o.IsNormal);
        public bool Unlock(ObjRef objref, bool ignoreLayerMode) => Unlock(Resolve(objref), ignoreLayerMode);
        public bool Unlock(RhinoObject obj, bool ignoreLayerMode) => SetMode(obj, ObjectMode.Normal, o => o.IsLocked);
        #endregion

        #region deleting
        internal bool DeleteObject(RhinoObject o)
        {
            if (!active.Remove(o)) return false;
            o.IsDeleted = true;
            o.selected = false;
            o.selectedParts.Clear();
            deleted.Add(o);
            doc.RecordUndo("delete", () => Undelete(o.RuntimeSerialNumber));
            doc.OnDelete(o);
            return true;
        }

        /// <summary>Deletes the object; with ignoreModes false, hidden or locked objects (or on hidden or locked layers) are kept.</summary>
        public bool Delete(RhinoObject obj, bool quiet, bool ignoreModes)
        {
            if (obj == null || obj.IsDeleted || FindId(obj.Id) != obj) return false;
            if (!ignoreModes && (!obj.IsNormal || !doc.Layers.IsVisibleAndEditable(obj.Attributes.LayerIndex))) return false;
            return DeleteObject(obj);
        }

        public bool Delete(RhinoObject obj, bool quiet) => Delete(obj, quiet, false);
        public bool Delete(ObjRef objref, bool quiet) => Delete(Resolve(objref), quiet, false);
        public bool Delete(ObjRef objref, bool quiet, bool ignoreModes) => Delete(Resolve(objref), quiet, ignoreModes);
        public int Delete(IEnumerable<Guid> objectIds, bool quiet) => objectIds.ToList().Count(id => Delete(FindId(id), quiet, false));

        public bool Undelete(uint runtimeSerialNumber)
        {
            var o = deleted.FirstOrDefault(d => d.RuntimeSerialNumber == runtimeSerialNumber);
            if (o == null || FindId(o.Id) != null) return false;
            deleted.Remove(o);
            o.IsDeleted = false;
            active.Add(o);
            doc.RecordUndo("undelete", () => DeleteObject(o));
            doc.OnUndelete(o);
            return true;
        }
        #endregion

        #region selection
        internal bool SetSelected(RhinoObject o, bool on, bool raise = true)
        {
            if (o == null || o.IsDeleted || FindId(o.Id) != o) return false;
            if (on && !o.IsSelectable) return false;
            if (o.selected == on) return true;
            o.selected = on;
            if (!on) o.selectedParts.Clear();
            if (raise) doc.OnSelect(new[] { o }, on);
            return true;
        }

        int SelectMany(IEnumerable<RhinoObject> objects, bool on)
        {
            var changed = new List<RhinoObject>();
            int count = 0;
            foreach (var o in objects.ToList())
            {
                bool was = o != null && o.selected;
                if (!SetSelected(o, on, raise: false)) continue;
                count++;
                if (was != on) changed.Add(o);
            }
            doc.OnSelect(changed.ToArray(), on);
            return count;
        }

        public bool Select(Guid objectId, bool select) => SetSelected(FindId(objectId), select);
        public bool Select(ObjRef objref, bool select) => Select(objref, select, true);

        /// <summary>Selects the object, or the block part that the reference names.</summary>
        public bool Select(ObjRef objref, bool select, bool syncHighlight)
        {
            var o = Resolve(objref);
            if (o == null) return false;
            var part = objref.GeometryComponentIndex;
            if (part.ComponentIndexType == ComponentIndexType.InstanceDefinitionPart && !o.selected)
            {
                if (select ? !o.IsSelectable : false) return false;
                if (select) o.selectedParts.Add(part.Index); else o.selectedParts.Remove(part.Index);
                doc.OnSelect(new[] { o }, select);
                return true;
            }
            return SetSelected(o, select);
        }

        public int Select(IEnumerable<Guid> objectIds) => Select(objectIds, true);
        public int Select(IEnumerable<Guid> objectIds, bool select) => SelectMany(objectIds.Select(FindId), select);
        public int Select(IEnumerable<ObjRef> objectReferences, bool select) => objectReferences.ToList().Count(r => Select(r, select, true));

        public int UnselectAll() => UnselectAll(false);

        public int UnselectAll(bool ignorePersistentSelections)
        {
            var selected = active.Where(o => o.selected || o.selectedParts.Count > 0).ToList();
            foreach (var o in selected) { o.selected = false; o.selectedParts.Clear(); }
            if (selected.Count > 0) doc.OnDeselectAll();
            return selected.Count;
        }
        #endregion
    }
}
