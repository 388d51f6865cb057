// Stand-in for the host's API (RhinoCommon): the layer, group, block definition and annotation style tables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
    public class LayerTable : IEnumerable<Layer>
    {
        readonly RhinoDoc doc;
        readonly List<Layer> layers = new List<Layer>();
        int current;

        internal LayerTable(RhinoDoc doc)
        {
            this.doc = doc;
            Add(new Layer { Name = "Default" });
        }

        /// <summary>Replaces the layers with those read from a file (ids, indexes and states kept; no undo).</summary>
        internal void LoadFromFile(IEnumerable<Layer> fromFile, int currentIndex)
        {
            var list = fromFile.ToList();
            if (list.Count == 0) return;
            layers.Clear();
            SelectedInPanel.Clear();
            foreach (var l in list) { l.Document = doc; l.Index = layers.Count; layers.Add(l); }
            current = currentIndex >= 0 && currentIndex < layers.Count ? currentIndex : 0;
        }

        /// <summary>The layers selected in the layer panel (set by the host's -Layer command).</summary>
        internal readonly List<int> SelectedInPanel = new List<int>();

        public int Count => layers.Count;
        /// <summary>A copy of the layer, as Rhino hands out: its changes reach the document through Modify.</summary>
        public Layer this[int index] => index >= 0 && index < layers.Count ? layers[index].Copy() : null;
        public int CurrentLayerIndex => current;
        public Layer CurrentLayer => layers[current];

        public Layer FindIndex(int index) => index >= 0 && index < layers.Count && !layers[index].IsDeleted ? layers[index] : null;
        public Layer FindId(Guid id) => layers.FirstOrDefault(l => l.Id == id && !l.IsDeleted);
        public Layer FindName(string name) => layers.FirstOrDefault(l => !l.IsDeleted && string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
        public int FindByFullPath(string layerPath, int notFoundReturnValue) =>
            layers.FirstOrDefault(l => !l.IsDeleted && string.Equals(l.FullPath, layerPath, StringComparison.OrdinalIgnoreCase))?.Index ?? notFoundReturnValue;

        /// <summary>Adds a copy of the layer; -1 when its name is empty or taken under the same parent.</summary>
        public int Add(Layer layer)
        {
            if (layer == null || string.IsNullOrEmpty(layer.Name) || layer.Name.Contains("::") ||
                layers.Any(l => !l.IsDeleted && l.ParentLayerId == layer.ParentLayerId && string.Equals(l.Name, layer.Name, StringComparison.OrdinalIgnoreCase)))
                return -1;
            var added = layer.Copy();
            added.Id = Guid.NewGuid();
            added.Document = doc;
            added.Index = layers.Count;
            added.IsDeleted = false;
            layers.Add(added);
            doc.RecordUndo("layer", () => { added.IsDeleted = true; });
            return added.Index;
        }

        public bool Modify(Layer newSettings, int layerIndex, bool quiet)
        {
            var layer = FindIndex(layerIndex);
            if (layer == null || newSettings == null || string.IsNullOrEmpty(newSettings.Name)) return false;
            var old = layer.Copy();
            layer.SetFrom(newSettings);
            doc.RecordUndo("layer", () => Modify(old, layerIndex, true));
            return true;
        }

        /// <summary>Deletes a layer and its sublayers; refused for the current layer and for layers that hold objects.</summary>
        public bool Delete(int layerIndex, bool quiet)
        {
            var layer = FindIndex(layerIndex);
            if (layer == null) return false;
            var doomed = layers.Where(l => !l.IsDeleted && (l == layer || l.FullPath.StartsWith(layer.FullPath + "::", StringComparison.OrdinalIgnoreCase))).ToList();
            var indexes = new HashSet<int>(doomed.Select(l => l.Index));
            if (indexes.Contains(current)) return false;
            if (doc.Objects.AllObjects().Any(o => indexes.Contains(o.Attributes.LayerIndex)) ||
                doc.InstanceDefinitions.Any(d => d.Members.Any(m => indexes.Contains(m.Attributes.LayerIndex))))
                return false;
            foreach (var l in doomed) l.IsDeleted = true;
            SelectedInPanel.RemoveAll(indexes.Contains);
            doc.RecordUndo("layer", () => doomed.ForEach(l => l.IsDeleted = false));
            return true;
        }

        public bool SetCurrentLayerIndex(int layerIndex, bool quiet)
        {
            var layer = FindIndex(layerIndex);
            if (layer == null) return false;
            int old = current;
            current = layerIndex;
            layer.IsVisible = true;
            doc.RecordUndo("layer", () => current = old);
            return true;
        }

        /// <summary>Turns the layer and its parents on.</summary>
        public bool ForceLayerVisible(int layerIndex)
        {
            for (var l = FindIndex(layerIndex); l != null; l = l.ParentLayerId == Guid.Empty ? null : FindId(l.ParentLayerId))
                l.IsVisible = true;
            return FindIndex(layerIndex) != null;
        }

        /// <summary>The layers selected in the layer panel.</summary>
        public bool GetSelected(out List<int> layerIndices)
        {
            layerIndices = SelectedInPanel.Where(i => FindIndex(i) != null).ToList();
            return true;
        }

        /// <summary>True when the layer and all its parents are on.</summary>
        internal bool IsVisible(int index)
        {
            for (var l = FindIndex(index); l != null; l = l.ParentLayerId == Guid.Empty ? null : FindId(l.ParentLayerId))
                if (!l.IsVisible) return false;
            return true;
        }

        internal bool IsVisibleAndEditable(int index)
        {
            if (!IsVisible(index)) return false;
            for (var l = FindIndex(index); l != null; l = l.ParentLayerId == Guid.Empty ? null : FindId(l.ParentLayerId))
                if (l.IsLocked) return false;
            return true;
        }

        public IEnumerator<Layer> GetEnumerator() => layers.Where(l => !l.IsDeleted).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class GroupTable : IEnumerable<Group>
    {
        readonly RhinoDoc doc;
        readonly List<Group> groups = new List<Group>();

        internal GroupTable(RhinoDoc doc) { this.doc = doc; }

        public int Count => groups.Count;

        /// <summary>Adds an empty group; it is named GroupNN, as Rhino names new groups.</summary>
        public int Add()
        {
            int n = groups.Count + 1;
            while (FindName($"Group{n:00}") != null) n++;
            return Add($"Group{n:00}");
        }

        /// <summary>Appends a group read from a file (its index is its place in the file; no undo).</summary>
        internal Group AddFromFile(string name)
        {
            var group = new Group(groups.Count, name);
            groups.Add(group);
            return group;
        }

        public int Add(string groupName)
        {
            if (string.IsNullOrEmpty(groupName) || FindName(groupName) != null) return -1;
            var group = new Group(groups.Count, groupName);
            groups.Add(group);
            doc.RecordUndo("group", () => group.IsDeleted = true);
            return group.Index;
        }

        public int Add(IEnumerable<Guid> objectIds)
        {
            int index = Add();
            foreach (var id in objectIds) AddToGroup(index, id);
            return index;
        }

        public bool AddToGroup(int groupIndex, Guid objectId)
        {
            var o = doc.Objects.FindId(objectId);
            if (o == null || FindIndex(groupIndex) == null) return false;
            var attributes = o.Attributes.Duplicate();
            attributes.AddToGroup(groupIndex);
            return doc.Objects.ModifyAttributes(o, attributes, true);
        }

        public Group FindIndex(int groupIndex) => groupIndex >= 0 && groupIndex < groups.Count && !groups[groupIndex].IsDeleted ? groups[groupIndex] : null;
        public Group FindName(string groupName) => groups.FirstOrDefault(g => !g.IsDeleted && string.Equals(g.Name, groupName, StringComparison.OrdinalIgnoreCase));

        public bool ChangeGroupName(int groupIndex, string newName)
        {
            var group = FindIndex(groupIndex);
            if (group == null || string.IsNullOrEmpty(newName) || (FindName(newName) is Group other && other != group)) return false;
            string old = group.Name;
            group.Name = newName;
            doc.RecordUndo("group", () => ChangeGroupName(groupIndex, old));
            return true;
        }

        public RhinoObject[] GroupMembers(int groupIndex) =>
            FindIndex(groupIndex) == null ? new RhinoObject[0] : doc.Objects.AllObjects().Where(o => o.Attributes.GetGroupList()?.Contains(groupIndex) == true).ToArray();

        public int GroupObjectCount(int groupIndex) => GroupMembers(groupIndex).Length;

        /// <summary>Deletes the group: its members leave it.</summary>
        public bool Delete(int groupIndex)
        {
            var group = FindIndex(groupIndex);
            if (group == null) return false;
            foreach (var o in GroupMembers(groupIndex))
            {
                var attributes = o.Attributes.Duplicate(shareUserData: true);
                attributes.RemoveFromGroup(groupIndex);
                doc.Objects.ApplyAttributes(o, attributes);
            }
            group.IsDeleted = true;
            doc.RecordUndo("group", () => group.IsDeleted = false);
            return true;
        }

        public IEnumerator<Group> GetEnumerator() => groups.Where(g => !g.IsDeleted).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class InstanceDefinitionTable : IEnumerable<InstanceDefinition>
    {
        readonly RhinoDoc doc;
        readonly List<InstanceDefinition> items = new List<InstanceDefinition>();

        internal InstanceDefinitionTable(RhinoDoc doc) { this.doc = doc; }

        public int Count => items.Count;
        public InstanceDefinition this[int index] => index >= 0 && index < items.Count ? items[index] : null;

        public InstanceDefinition Find(string instanceDefinitionName) =>
            items.FirstOrDefault(d => !d.IsDeleted && string.Equals(d.Name, instanceDefinitionName, StringComparison.OrdinalIgnoreCase));
        public InstanceDefinition FindId(Guid id) => items.FirstOrDefault(d => d.Id == id && !d.IsDeleted);

        public InstanceDefinition[] GetList(bool ignoreDeleted) => items.Where(d => !ignoreDeleted || !d.IsDeleted).ToArray();

        /// <summary>Appends a definition read from a file (made with index Count; no undo).</summary>
        internal void AddFromFile(InstanceDefinition idef) => items.Add(idef);

        public string GetUnusedInstanceDefinitionName() => GetUnusedInstanceDefinitionName("Block");

        /// <summary>root 01, root 02 ...: the first such name no definition uses.</summary>
        public string GetUnusedInstanceDefinitionName(string root)
        {
            for (int n = 1; ; n++)
            {
                string name = $"{root} {n:00}";
                if (Find(name) == null) return name;
            }
        }

        List<RhinoObject> MakeMembers(InstanceDefinition idef, Point3d basePoint, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
        {
            var shift = Transform.Translation(Point3d.Origin - basePoint);
            var attrs = attributes?.ToList() ?? new List<ObjectAttributes>();
            var members = new List<RhinoObject>();
            int i = 0;
            foreach (var g in geometry)
            {
                if (g == null) { i++; continue; }
                var copy = g.Duplicate();
                copy.Transform(shift);
                var a = (i < attrs.Count && attrs[i] != null ? attrs[i] : doc.Objects.NewAttributes()).Duplicate();
                var member = RhinoObject.Create(copy, a, doc);
                member.Id = ObjectTable.NewId();
                member.IsInstanceDefinitionGeometry = true;
                member.OwnerDefinition = idef;
                members.Add(member);
                i++;
            }
            return members;
        }

        static bool ValidName(string name) => !string.IsNullOrWhiteSpace(name);

        public int Add(string name, string description, Point3d basePoint, GeometryBase geometry, ObjectAttributes attributes) =>
            Add(name, description, basePoint, new[] { geometry }, new[] { attributes });

        /// <summary>Adds a definition from geometry placed relative to the base point; -1 when the name is taken or nothing is given.</summary>
        public int Add(string name, string description, Point3d basePoint, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
        {
            if (!ValidName(name) || Find(name) != null || geometry == null) return -1;
            var idef = new InstanceDefinition(doc, items.Count) { Name = name, Description = description ?? "" };
            idef.Members = MakeMembers(idef, basePoint, geometry, attributes);
            if (idef.Members.Count == 0) return -1;
            items.Add(idef);
            doc.RecordUndo("block", () => idef.IsDeleted = true);
            return idef.Index;
        }

        /// <summary>Replaces the definition's geometry (its instances follow).</summary>
        public bool ModifyGeometry(int idefIndex, IEnumerable<GeometryBase> newGeometry, IEnumerable<ObjectAttributes> newAttributes)
        {
            var idef = this[idefIndex];
            if (idef == null || idef.IsDeleted || newGeometry == null) return false;
            var members = MakeMembers(idef, Point3d.Origin, newGeometry, newAttributes);
            return SetMembers(idef, members);
        }

        bool SetMembers(InstanceDefinition idef, List<RhinoObject> members)
        {
            var old = idef.Members;
            idef.Members = members;
            doc.RecordUndo("block", () => { old.ForEach(m => m.SetCommitted(m.committed)); SetMembers(idef, old); });
            return true;
        }

        public bool Modify(int idefIndex, string newName, string newDescription, bool quiet)
        {
            var idef = this[idefIndex];
            if (idef == null || idef.IsDeleted || !ValidName(newName) || (Find(newName) is InstanceDefinition other && other != idef)) return false;
            string oldName = idef.Name, oldDescription = idef.Description;
            idef.Name = newName;
            idef.Description = newDescription ?? "";
            doc.RecordUndo("block", () => Modify(idefIndex, oldName, oldDescription, true));
            return true;
        }

        public bool Delete(InstanceDefinition idef) => idef != null && Delete(idef.Index, true, true);

        /// <summary>Deletes the definition; its instances go too when deleteReferences, else it must have none.</summary>
        public bool Delete(int idefIndex, bool deleteReferences, bool quiet)
        {
            var idef = this[idefIndex];
            if (idef == null || idef.IsDeleted) return false;
            var references = idef.GetReferences(1);
            if (references.Length > 0 && !deleteReferences) return false;
            if (idef.GetReferences(2).Length > 0) return false;
            foreach (var r in references) doc.Objects.DeleteObject(r);
            idef.IsDeleted = true;
            doc.RecordUndo("block", () => idef.IsDeleted = false);
            return true;
        }

        /// <summary>Reads a linked definition's geometry again from its source file.</summary>
        public bool RefreshLinkedBlock(InstanceDefinition definition)
        {
            if (definition == null || definition.UpdateType == DocObjects.InstanceDefinitionUpdateType.Static) return false;
            var source = FileIO.DocumentFile.Read(definition.SourceArchive);
            if (source == null) return false;
            var objects = source.Objects.AllObjects().ToList();
            return SetMembers(definition, MakeMembers(definition, Point3d.Origin, objects.Select(o => o.Geometry), objects.Select(o => o.Attributes)));
        }

        /// <summary>Adds a definition linked to a file: its geometry is the file's objects.</summary>
        internal int AddLinked(string name, string path)
        {
            var source = FileIO.DocumentFile.Read(path);
            if (source == null) return -1;
            var objects = source.Objects.AllObjects().ToList();
            int index = Add(name, "", Point3d.Origin, objects.Select(o => o.Geometry), objects.Select(o => o.Attributes));
            if (index >= 0) { items[index].UpdateType = DocObjects.InstanceDefinitionUpdateType.Linked; items[index].SourceArchive = System.IO.Path.GetFullPath(path); }
            return index;
        }

        public IEnumerator<InstanceDefinition> GetEnumerator() => items.Where(d => !d.IsDeleted).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DimStyleTable : IEnumerable<DimensionStyle>
    {
        readonly List<DimensionStyle> styles = new List<DimensionStyle> { new DimensionStyle() };
        internal DimStyleTable(RhinoDoc doc) { }
        public DimensionStyle Current => styles[0];
        public DimensionStyle Find(Guid styleId, bool ignoreDeleted) => styles.FirstOrDefault(s => s.Id == styleId);
        public IEnumerator<DimensionStyle> GetEnumerator() => styles.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum LightTableEventType { Added = 0, Deleted = 1, Undeleted = 2, Modified = 3, Sorted = 4 }

    public class LightTableEventArgs : EventArgs
    {
        public LightTableEventType EventType { get; }
        public LightObject NewState { get; }
    }
}
