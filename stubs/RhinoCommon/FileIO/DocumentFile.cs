// Stand-in for the host's API (RhinoCommon): the stand-in's own document file, written by Write3dmFile and the host's Save, read by Open.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.Runtime;

namespace Rhino.FileIO
{
    /// <summary>
    /// The file is a sequence of chunks (see <see cref="BinaryArchiveWriter"/>), each with one record:
    /// Header, Layers, Groups, Definitions (with their member objects), Objects, PlugIns.
    /// Each user data of an object, and each plug-in's document data, is its id and the bytes its Write wrote
    /// through a BinaryArchiveWriter of its own.
    /// </summary>
    internal static class DocumentFile
    {
        const string Magic = "Rhino stand-in document";
        const uint HeaderChunk = 0x53440001, LayersChunk = 0x53440002, LayerChunk = 0x53440003, GroupsChunk = 0x53440004,
            GroupChunk = 0x53440005, DefinitionsChunk = 0x53440006, DefinitionChunk = 0x53440007, ObjectsChunk = 0x53440008,
            ObjectChunk = 0x53440009, UserDataChunk = 0x5344000A, PlugInsChunk = 0x5344000B, PlugInChunk = 0x5344000C;

        #region writing
        public static bool Write(RhinoDoc doc, string path, FileWriteOptions options) => Write(doc, path, options, out _);

        /// <summary>Writes the document (or its selected objects); summary says what was written.</summary>
        public static bool Write(RhinoDoc doc, string path, FileWriteOptions options, out string summary)
        {
            summary = null;
            if (doc == null || string.IsNullOrWhiteSpace(path)) return false;
            options ??= new FileWriteOptions();
            using var stream = new MemoryStream();
            var archive = new BinaryArchiveWriter(stream);
            var w = archive.Writer;

            archive.BeginWrite3dmChunk(HeaderChunk, 1, 0);
            w.Write(Magic);
            w.Write(doc.ModelAbsoluteTolerance);
            w.Write(doc.ModelAngleToleranceRadians);
            archive.EndWrite3dmChunk();

            archive.BeginWrite3dmChunk(LayersChunk, 1, 0);
            w.Write(doc.Layers.Count);
            w.Write(doc.Layers.CurrentLayerIndex);
            for (int i = 0; i < doc.Layers.Count; i++)
            {
                var layer = doc.Layers[i];
                archive.BeginWrite3dmChunk(LayerChunk, 1, 0);
                archive.WriteGuid(layer.Id);
                w.Write(layer.Name ?? "");
                archive.WriteGuid(layer.ParentLayerId);
                w.Write(layer.Color.ToArgb());
                w.Write(layer.IsVisible);
                w.Write(layer.IsLocked);
                w.Write(layer.IsDeleted);
                archive.EndWrite3dmChunk();
            }
            archive.EndWrite3dmChunk();

            // Deleted groups keep their place (objects name groups by index), without a name.
            archive.BeginWrite3dmChunk(GroupsChunk, 1, 0);
            w.Write(doc.Groups.Count);
            for (int i = 0; i < doc.Groups.Count; i++)
            {
                var group = doc.Groups.FindIndex(i);
                archive.BeginWrite3dmChunk(GroupChunk, 1, 0);
                archive.WriteGuid(group?.Id ?? Guid.Empty);
                w.Write(group?.Name ?? "");
                w.Write(group == null);
                archive.EndWrite3dmChunk();
            }
            archive.EndWrite3dmChunk();

            archive.BeginWrite3dmChunk(DefinitionsChunk, 1, 0);
            w.Write(doc.InstanceDefinitions.Count);
            for (int i = 0; i < doc.InstanceDefinitions.Count; i++)
            {
                var idef = doc.InstanceDefinitions[i];
                archive.BeginWrite3dmChunk(DefinitionChunk, 1, 0);
                archive.WriteGuid(idef.Id);
                w.Write(idef.Name ?? "");
                w.Write(idef.Description ?? "");
                w.Write((int)idef.UpdateType);
                w.Write(idef.SourceArchive ?? "");
                w.Write(idef.IsDeleted);
                w.Write(idef.Members.Count);
                foreach (var member in idef.Members) WriteObject(archive, member);
                archive.EndWrite3dmChunk();
            }
            archive.EndWrite3dmChunk();

            var objects = doc.Objects.AllObjects().Where(o => !options.WriteSelectedObjectsOnly || o.IsSelected(false) != 0).ToList();
            archive.BeginWrite3dmChunk(ObjectsChunk, 1, 0);
            w.Write(objects.Count);
            foreach (var o in objects) WriteObject(archive, o);
            archive.EndWrite3dmChunk();

            var plugIns = Host.PlugIns.Where(p => p.CallShouldWrite(options)).ToList();
            archive.BeginWrite3dmChunk(PlugInsChunk, 1, 0);
            w.Write(plugIns.Count);
            foreach (var plugIn in plugIns)
            {
                archive.BeginWrite3dmChunk(PlugInChunk, 1, 0);
                archive.WriteGuid(plugIn.Id);
                w.Write(plugIn.Name);
                WriteBlob(w, Capture(a => { plugIn.CallWrite(doc, a, options); return true; }) ?? Array.Empty<byte>());
                archive.EndWrite3dmChunk();
            }
            archive.EndWrite3dmChunk();

            string fullPath;
            try
            {
                fullPath = Path.GetFullPath(path);
                File.WriteAllBytes(fullPath, stream.ToArray());
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                RhinoApp.WriteLine($"Unable to write {path}: {e.Message}");
                return false;
            }
            if (options.UpdateDocumentPath)
            {
                doc.Path = fullPath;
                doc.Name = Path.GetFileName(fullPath);
            }
            summary = $"{objects.Count} objects, {doc.Layers.Count()} layers, {doc.Groups.Count()} groups, {doc.InstanceDefinitions.Count()} block definitions" +
                (plugIns.Count == 0 ? "" : ", data of " + string.Join(", ", plugIns.Select(p => p.Name)));
            return true;
        }

        static void WriteObject(BinaryArchiveWriter archive, RhinoObject o)
        {
            var w = archive.Writer;
            var a = o.Attributes;
            archive.BeginWrite3dmChunk(ObjectChunk, 1, 0);
            archive.WriteGuid(o.Id);
            GeometryIO.Write(w, o.Geometry);
            w.Write(a.Name ?? "");
            w.Write(a.LayerIndex);
            w.Write((int)a.Mode);
            w.Write((int)a.Space);
            w.Write((int)a.ColorSource);
            w.Write(a.ObjectColor.ToArgb());
            w.Write((int)a.MaterialSource);
            w.Write(a.MaterialIndex);
            archive.WriteIntArray(a.GetGroupList());
            var strings = a.GetUserStrings();
            w.Write(strings.Count);
            foreach (string key in strings.AllKeys)
            {
                w.Write(key);
                w.Write(strings[key] ?? "");
            }
            var data = a.UserData.Where(d => d.ShouldWrite)
                .Select(d => (d.ClassId, Bytes: Capture(d.WriteTo))).Where(d => d.Bytes != null).ToList();
            w.Write(data.Count);
            foreach (var (classId, bytes) in data)
            {
                archive.BeginWrite3dmChunk(UserDataChunk, 1, 0);
                archive.WriteGuid(classId);
                WriteBlob(w, bytes);
                archive.EndWrite3dmChunk();
            }
            archive.EndWrite3dmChunk();
        }

        /// <summary>The bytes written through a new archive; null when writing failed or left a chunk open.</summary>
        static byte[] Capture(Func<BinaryArchiveWriter, bool> write)
        {
            using var stream = new MemoryStream();
            var archive = new BinaryArchiveWriter(stream);
            return write(archive) && archive.OpenChunks == 0 ? stream.ToArray() : null;
        }

        static void WriteBlob(BinaryWriter w, byte[] bytes)
        {
            w.Write(bytes.Length);
            w.Write(bytes);
        }
        #endregion

        #region reading
        /// <summary>A new document from the file: not active, no events, no plug-in data read. Null when the file can't be read.</summary>
        public static RhinoDoc Read(string path) => Load(path, out _);

        /// <summary>Opens the file as Rhino does: the active document closes, the file's becomes active, plug-ins read their data.</summary>
        public static bool Open(string path)
        {
            var doc = Load(path, out var plugInData);
            if (doc == null) return false;
            RhinoDoc.ActiveDoc.OnClose();
            RhinoDoc.ActiveDoc = doc;
            ReadPlugIns(doc, plugInData, new FileReadOptions { OpenMode = true });
            return true;
        }

        /// <summary>
        /// Imports the file as Rhino does: its layers (matched by full path), groups, block definitions (matched by name)
        /// and objects (keeping their ids where the document has none such) are added to the document, then plug-ins read their data.
        /// </summary>
        public static bool Import(RhinoDoc doc, string path)
        {
            var source = Load(path, out var plugInData);
            if (source == null) return false;
            var layers = new Dictionary<int, int>();
            foreach (var l in source.Layers)
            {
                int index = doc.Layers.FindByFullPath(l.FullPath, -1);
                if (index < 0)
                {
                    var layer = l.Copy();
                    int parent = source.Layers.FindId(l.ParentLayerId)?.Index ?? -1;
                    layer.ParentLayerId = parent < 0 ? Guid.Empty : doc.Layers[layers[parent]].Id;
                    index = doc.Layers.Add(layer);
                }
                layers[l.Index] = index;
            }
            var groups = source.Groups.ToDictionary(g => g.Index, g => doc.Groups.FindName(g.Name) == null ? doc.Groups.Add(g.Name) : doc.Groups.Add());
            var definitions = new Dictionary<Guid, Guid>();
            GeometryBase Geometry(GeometryBase g) =>
                g is InstanceReferenceGeometry r && definitions.TryGetValue(r.ParentIdefId, out var id) ? new InstanceReferenceGeometry(id, r.Xform) : g;
            ObjectAttributes Attributes(ObjectAttributes a)
            {
                var copy = a.Duplicate(shareUserData: true);
                copy.LayerIndex = layers.TryGetValue(a.LayerIndex, out int layer) ? layer : doc.Layers.CurrentLayerIndex;
                copy.RemoveFromAllGroups();
                foreach (int g in a.GetGroupList() ?? new int[0]) copy.AddToGroup(groups[g]);
                return copy;
            }
            foreach (var idef in source.InstanceDefinitions)
            {
                var existing = doc.InstanceDefinitions.Find(idef.Name);
                if (existing == null)
                {
                    existing = doc.InstanceDefinitions[doc.InstanceDefinitions.Add(idef.Name, idef.Description, Point3d.Origin,
                        idef.Members.Select(m => Geometry(m.Geometry)), idef.Members.Select(m => Attributes(m.Attributes)))];
                    if (existing == null) continue;
                    existing.UpdateType = idef.UpdateType;
                    existing.SourceArchive = idef.SourceArchive;
                }
                definitions[idef.Id] = existing.Id;
            }
            foreach (var o in source.Objects.AllObjects())
            {
                var copy = RhinoObject.Create(Geometry(o.Geometry), Attributes(o.Attributes), doc);
                copy.Id = o.Id;
                doc.Objects.AddObject(copy);
            }
            ReadPlugIns(doc, plugInData, new FileReadOptions { ImportMode = true });
            return true;
        }

        static void ReadPlugIns(RhinoDoc doc, List<(Guid Id, byte[] Bytes)> plugInData, FileReadOptions options)
        {
            foreach (var (id, bytes) in plugInData)
            {
                var plugIn = Host.PlugIns.FirstOrDefault(p => p.Id == id);
                if (plugIn == null) continue;
                try { plugIn.CallRead(doc, new BinaryArchiveReader(new MemoryStream(bytes)), options); }
                catch (EndOfStreamException e) { RhinoApp.WriteLine($"Reading the data of {plugIn.Name} failed: {e.Message}"); }
            }
        }

        public static bool IsDocument(string path)
        {
            try
            {
                using var stream = File.OpenRead(path);
                var archive = new BinaryArchiveReader(stream);
                return archive.BeginRead3dmChunk(HeaderChunk, out _, out _) && archive.Reader.ReadString() == Magic;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return false;
            }
        }

        static RhinoDoc Load(string path, out List<(Guid Id, byte[] Bytes)> plugInData)
        {
            plugInData = new List<(Guid, byte[])>();
            try
            {
                string fullPath = Path.GetFullPath(path);
                using var stream = new MemoryStream(File.ReadAllBytes(fullPath));
                var archive = new BinaryArchiveReader(stream);
                var r = archive.Reader;
                var doc = new RhinoDoc { Path = fullPath, Name = Path.GetFileName(fullPath) };
                var classes = new Dictionary<Guid, Type>();

                if (!archive.BeginRead3dmChunk(HeaderChunk, out _, out _) || r.ReadString() != Magic)
                    throw new InvalidDataException("not a document file of the stand-in");
                doc.ModelAbsoluteTolerance = r.ReadDouble();
                doc.ModelAngleToleranceRadians = r.ReadDouble();
                archive.EndRead3dmChunk(true);

                Enter(archive, LayersChunk);
                int count = r.ReadInt32(), current = r.ReadInt32();
                var layers = new List<Layer>();
                for (int i = 0; i < count; i++)
                {
                    Enter(archive, LayerChunk);
                    layers.Add(new Layer
                    {
                        Id = archive.ReadGuid(), Name = r.ReadString(), ParentLayerId = archive.ReadGuid(), Color = Color.FromArgb(r.ReadInt32()),
                        IsVisible = r.ReadBoolean(), IsLocked = r.ReadBoolean(), IsDeleted = r.ReadBoolean(),
                    });
                    archive.EndRead3dmChunk(true);
                }
                doc.Layers.LoadFromFile(layers, current);
                archive.EndRead3dmChunk(true);

                Enter(archive, GroupsChunk);
                count = r.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    Enter(archive, GroupChunk);
                    var id = archive.ReadGuid();
                    var group = doc.Groups.AddFromFile(r.ReadString());
                    group.Id = id;
                    group.IsDeleted = r.ReadBoolean();
                    archive.EndRead3dmChunk(true);
                }
                archive.EndRead3dmChunk(true);

                Enter(archive, DefinitionsChunk);
                count = r.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    Enter(archive, DefinitionChunk);
                    var idef = new InstanceDefinition(doc, doc.InstanceDefinitions.Count)
                    {
                        Id = archive.ReadGuid(), Name = r.ReadString(), Description = r.ReadString(),
                        UpdateType = (InstanceDefinitionUpdateType)r.ReadInt32(), SourceArchive = r.ReadString(), IsDeleted = r.ReadBoolean(),
                    };
                    int members = r.ReadInt32();
                    for (int m = 0; m < members; m++)
                    {
                        var member = ReadObject(archive, doc, classes);
                        if (member == null) continue;
                        member.IsInstanceDefinitionGeometry = true;
                        member.OwnerDefinition = idef;
                        idef.Members.Add(member);
                    }
                    doc.InstanceDefinitions.AddFromFile(idef);
                    archive.EndRead3dmChunk(true);
                }
                archive.EndRead3dmChunk(true);

                Enter(archive, ObjectsChunk);
                count = r.ReadInt32();
                for (int i = 0; i < count; i++)
                    if (ReadObject(archive, doc, classes) is RhinoObject o) doc.Objects.AddFromFile(o);
                archive.EndRead3dmChunk(true);

                Enter(archive, PlugInsChunk);
                count = r.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    Enter(archive, PlugInChunk);
                    var id = archive.ReadGuid();
                    r.ReadString();
                    plugInData.Add((id, ReadBlob(r)));
                    archive.EndRead3dmChunk(true);
                }
                archive.EndRead3dmChunk(true);
                return doc;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException || e is InvalidDataException)
            {
                RhinoApp.WriteLine($"Unable to read {path}: {e.Message}");
                return null;
            }
        }

        static void Enter(BinaryArchiveReader archive, uint typecode)
        {
            if (!archive.BeginRead3dmChunk(typecode, out _, out _))
                throw new InvalidDataException($"chunk {typecode:X8} expected");
        }

        /// <summary>An object record; null when its geometry is of no known kind. Its id is reserved.</summary>
        static RhinoObject ReadObject(BinaryArchiveReader archive, RhinoDoc doc, Dictionary<Guid, Type> classes)
        {
            var r = archive.Reader;
            Enter(archive, ObjectChunk);
            var id = archive.ReadGuid();
            ObjectTable.ReserveId(id);
            var geometry = GeometryIO.Read(r);
            var a = new ObjectAttributes
            {
                ObjectId = id, Name = r.ReadString(), LayerIndex = r.ReadInt32(), Mode = (ObjectMode)r.ReadInt32(), Space = (ActiveSpace)r.ReadInt32(),
                ColorSource = (ObjectColorSource)r.ReadInt32(), ObjectColor = Color.FromArgb(r.ReadInt32()),
                MaterialSource = (ObjectMaterialSource)r.ReadInt32(), MaterialIndex = r.ReadInt32(),
            };
            foreach (int g in archive.ReadIntArray()) a.AddToGroup(g);
            int count = r.ReadInt32();
            for (int i = 0; i < count; i++) a.SetUserString(r.ReadString(), r.ReadString());
            count = r.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                Enter(archive, UserDataChunk);
                var classId = archive.ReadGuid();
                var bytes = ReadBlob(r);
                archive.EndRead3dmChunk(true);
                if (!classes.TryGetValue(classId, out var type)) classes[classId] = type = UserData.FindClass(classId);
                if (type == null) continue;
                var data = (UserData)Activator.CreateInstance(type, true);
                bool read;
                try { read = data.ReadFrom(new BinaryArchiveReader(new MemoryStream(bytes))); }
                catch (EndOfStreamException) { read = false; }
                if (read) a.UserData.Add(data);
                else RhinoApp.WriteLine($"Unable to read the {type.Name} of object {id}.");
            }
            archive.EndRead3dmChunk(true);
            if (geometry == null) return null;
            var o = RhinoObject.Create(geometry, a, doc);
            o.Id = id;
            return o;
        }

        static byte[] ReadBlob(BinaryReader r)
        {
            int length = r.ReadInt32();
            var bytes = length < 0 ? null : r.ReadBytes(length);
            if (bytes == null || bytes.Length != length) throw new InvalidDataException("truncated data");
            return bytes;
        }
        #endregion
    }
}
