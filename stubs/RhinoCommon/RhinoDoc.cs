// Stand-in for the host's API (RhinoCommon): the document, its tables, its events and its undo records.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.FileIO;

namespace Rhino
{
    public class RhinoDoc
    {
        static uint nextSerial = 1;
        static RhinoDoc active;

        public static RhinoDoc ActiveDoc
        {
            get => active ??= new RhinoDoc();
            internal set => active = value;
        }

        /// <summary>Lets a block instance's geometry find its definition's geometry (for its bounding box).</summary>
        static RhinoDoc()
        {
            Rhino.Geometry.InstanceReferenceGeometry.DefinitionGeometry = id =>
                ActiveDoc.InstanceDefinitions.FindId(id)?.Members.Select(m => m.geometry) ?? Enumerable.Empty<Rhino.Geometry.GeometryBase>();
        }

        public RhinoDoc()
        {
            RuntimeSerialNumber = nextSerial++;
            Objects = new ObjectTable(this);
            Layers = new LayerTable(this);
            Groups = new GroupTable(this);
            InstanceDefinitions = new InstanceDefinitionTable(this);
            Views = new ViewTable(this);
            NamedViews = new NamedViewTable(this);
            DimStyles = new DimStyleTable(this);
        }

        public uint RuntimeSerialNumber { get; }
        public string Name { get; internal set; } = "Untitled";
        public string Path { get; internal set; }
        public ObjectTable Objects { get; }
        public LayerTable Layers { get; }
        public GroupTable Groups { get; }
        public InstanceDefinitionTable InstanceDefinitions { get; }
        public ViewTable Views { get; }
        public NamedViewTable NamedViews { get; }
        public DimStyleTable DimStyles { get; }
        public double ModelAbsoluteTolerance { get; set; } = 0.001;
        public double ModelAngleToleranceRadians { get; set; } = Math.PI / 180;

        #region events
        public static event EventHandler<RhinoObjectSelectionEventArgs> SelectObjects;
        public static event EventHandler<RhinoObjectSelectionEventArgs> DeselectObjects;
        public static event EventHandler<RhinoDeselectAllObjectsEventArgs> DeselectAllObjects;
        public static event EventHandler<RhinoObjectEventArgs> AddRhinoObject;
        public static event EventHandler<RhinoObjectEventArgs> DeleteRhinoObject;
        public static event EventHandler<RhinoObjectEventArgs> UndeleteRhinoObject;
        public static event EventHandler<RhinoReplaceObjectEventArgs> ReplaceRhinoObject;
        public static event EventHandler<RhinoModifyObjectAttributesEventArgs> ModifyObjectAttributes;
        public static event EventHandler<LightTableEventArgs> LightTableEvent;
        public static event EventHandler<DocumentEventArgs> CloseDocument;

        internal void OnSelect(RhinoObject[] objects, bool select)
        {
            if (objects.Length == 0) return;
            (select ? SelectObjects : DeselectObjects)?.Invoke(this, new RhinoObjectSelectionEventArgs(this, objects));
        }
        internal void OnDeselectAll() => DeselectAllObjects?.Invoke(this, new RhinoDeselectAllObjectsEventArgs());
        internal void OnAdd(RhinoObject o) => AddRhinoObject?.Invoke(this, new RhinoObjectEventArgs(o));
        internal void OnDelete(RhinoObject o) => DeleteRhinoObject?.Invoke(this, new RhinoObjectEventArgs(o));
        internal void OnUndelete(RhinoObject o) => UndeleteRhinoObject?.Invoke(this, new RhinoObjectEventArgs(o));
        internal void OnReplace(RhinoObject newObject) =>
            ReplaceRhinoObject?.Invoke(this, new RhinoReplaceObjectEventArgs(this, newObject));
        internal void OnModifyAttributes(RhinoObject o, ObjectAttributes newAttributes) =>
            ModifyObjectAttributes?.Invoke(this, new RhinoModifyObjectAttributesEventArgs(this, o, newAttributes));
        internal void OnClose() => CloseDocument?.Invoke(this, new DocumentEventArgs(this));
        #endregion

        #region undo
        sealed class UndoRecord
        {
            public uint Serial;
            public string Name;
            public readonly List<(string What, Action Undo)> Actions = new List<(string, Action)>();
        }

        readonly List<UndoRecord> undoStack = new List<UndoRecord>();
        readonly List<UndoRecord> redoStack = new List<UndoRecord>();
        UndoRecord recording;
        uint nextUndoSerial = 1;
        bool undoing;

        public bool UndoRecordingIsActive => recording != null;
        public uint NextUndoRecordSerialNumber => nextUndoSerial;
        public uint CurrentUndoRecordSerialNumber => recording?.Serial ?? 0;

        /// <summary>Begins an undo record; 0 when one is already being recorded.</summary>
        public uint BeginUndoRecord(string description) => BeginRecord(description, Command.Current?.Id ?? Guid.Empty);

        internal uint BeginCommandUndoRecord(Command command) => BeginRecord(command.EnglishName, command.Id);

        uint BeginRecord(string description, Guid commandId)
        {
            if (recording != null || undoing) return 0;
            recording = new UndoRecord { Serial = nextUndoSerial++, Name = description };
            Command.RaiseUndoRedo(new UndoRedoEventArgs(commandId) { IsBeginRecording = true });
            return recording.Serial;
        }

        public bool EndUndoRecord(uint undoRecordSerialNumber)
        {
            if (recording == null || recording.Serial != undoRecordSerialNumber) return false;
            var record = recording;
            recording = null;
            if (record.Actions.Count > 0)
            {
                undoStack.Add(record);
                redoStack.Clear();
            }
            Command.RaiseUndoRedo(new UndoRedoEventArgs(Command.Current?.Id ?? Guid.Empty));
            return true;
        }

        public bool AddCustomUndoEvent(string description, EventHandler<CustomUndoEventArgs> handler, object tag)
        {
            if (recording == null || handler == null) return false;
            recording.Actions.Add((description, () => handler(this, new CustomUndoEventArgs(this, tag))));
            return true;
        }

        /// <summary>Records how to undo a change of this document, when an undo record is being recorded.</summary>
        internal void RecordUndo(string what, Action undo)
        {
            recording?.Actions.Add((what, undo));
        }

        /// <summary>Drops the undo records with this serial number and later ones.</summary>
        public void ClearUndoRecords(uint undoSerialNumber, bool purgeDeletedObjects)
        {
            undoStack.RemoveAll(r => r.Serial >= undoSerialNumber);
            redoStack.RemoveAll(r => r.Serial >= undoSerialNumber);
        }

        public void ClearRedoRecords() => redoStack.Clear();

        internal string LastUndoName => undoStack.Count > 0 ? undoStack[undoStack.Count - 1].Name : null;
        internal string LastRedoName => redoStack.Count > 0 ? redoStack[redoStack.Count - 1].Name : null;

        /// <summary>Undoes the last record: its changes are reversed, newest first, and recorded for redo.</summary>
        internal bool Undo() => Replay(undoStack, redoStack);

        internal bool Redo() => Replay(redoStack, undoStack);

        bool Replay(List<UndoRecord> from, List<UndoRecord> to)
        {
            if (from.Count == 0 || recording != null) return false;
            var record = from[from.Count - 1];
            from.RemoveAt(from.Count - 1);
            var reverse = new UndoRecord { Serial = record.Serial, Name = record.Name };
            Command.RaiseUndoRedo(new UndoRedoEventArgs(Guid.Empty));
            to.Add(reverse);
            recording = reverse;
            undoing = true;
            try
            {
                for (int i = record.Actions.Count - 1; i >= 0; i--)
                    record.Actions[i].Undo();
            }
            finally
            {
                undoing = false;
                recording = null;
            }
            Command.RaiseUndoRedo(new UndoRedoEventArgs(Guid.Empty));
            return true;
        }
        #endregion

        /// <summary>Writes the document (or its selected objects) to a file in the stand-in's own format.</summary>
        public bool Write3dmFile(string path, FileWriteOptions options) => DocumentFile.Write(this, path, options ?? new FileWriteOptions());

        public override string ToString() => Name;
    }

    public class DocumentEventArgs : EventArgs
    {
        internal DocumentEventArgs(RhinoDoc doc) { Document = doc; }
        public RhinoDoc Document { get; }
        public uint DocumentSerialNumber => Document.RuntimeSerialNumber;
    }
}
