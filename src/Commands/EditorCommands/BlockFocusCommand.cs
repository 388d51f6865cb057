/*
 * Isolates the selected objects. Inside an active edit session it passes the selected ids to the
 * session's selection focus. Outside a session it hides every other object and remembers each
 * object's prior state, so a later run with nothing selected can restore them. Those states live
 * in _savedVisibility, which lasts between runs because the command keeps one instance. Each focus
 * or restore registers a custom undo event holding a snapshot of that dictionary, and Undo writes
 * the snapshot back. GetState reads an object's state, and ApplyState moves an object to a target
 * state, unlocking or showing it first where needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;

namespace AlnoNor.Commands.EditorCommands
{
    [CommandStyle(Style.NotUndoable)]
    public class BlockFocusCommand : Command
    {
        /// <summary>
        /// Maps an object id to the state it had before the first focus. Entries are added once and
        /// kept across repeated focus runs until a restore clears them.
        /// </summary>
        private readonly Dictionary<Guid, ObjectVisibility> _savedVisibility = new Dictionary<Guid, ObjectVisibility>();

        public BlockFocusCommand()
        {
            Instance = this;
        }

        public override Guid Id => new Guid(Strings.BlockFocusId());

        /// <summary>
        /// The only instance of the BlockFocusCommand command.
        /// </summary>
        public static BlockFocusCommand Instance { get; private set; }

        public override string EnglishName => Strings.BlockFocusName();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record(UsageId.BlockFocus);
            // Only currently selected objects count: the arguments include lights and leave out
            // grips.
            var selectedIds = doc.Objects.GetSelectedObjects(true, false).Select(e => e.Id).ToHashSet();
            EditSession session = StateStack.Current();

            if (session != null)
            {
                session.GetSelectionFocus().Focus(selectedIds);
            }
            else
            {
                // Hidden, locked and reference objects are included so that objects already hidden
                // or locked are recorded and later restored too. Deleted objects and grips are
                // left out.
                var objectEnumeratorSettings = new ObjectEnumeratorSettings
                {
                    HiddenObjects = true,
                    LockedObjects = true,
                    NormalObjects = true,
                    DeletedObjects = false,
                    IncludeLights = true,
                    IncludeGrips = false,
                    ReferenceObjects = true
                };

                var objects = doc.Objects.GetObjectList(objectEnumeratorSettings);

                // With a selection the command focuses. With none it restores if anything was
                // saved, and otherwise only reports.
                if (selectedIds != null && selectedIds.Count > 0)
                {
                    using (var undoRecord = new UndoRecords.Record(Strings.FocusObjectsUndoName(), doc))
                    {
                        // The tag is built before the loop adds entries, so undoing this run
                        // returns _savedVisibility to what it held before.
                        var tag = new UndoState(this._savedVisibility);
                        doc.AddCustomUndoEvent(Strings.FocusObjectsUndoName(), Undo, tag);

                        foreach (var obj in objects)
                        {
                            // Only the first recording of an object is kept. Example: A is locked
                            // and focusing on B hides A and stores Locked. A later focus on A
                            // shows A, but Locked stays stored, so a restore still relocks A.
                            if (!this._savedVisibility.ContainsKey(obj.Id))
                            {
                                this._savedVisibility[obj.Id] = GetState(obj);
                            }

                            if (selectedIds.Contains(obj.Id))
                            {
                                ApplyState(doc, ObjectVisibility.Normal, obj);
                            }
                            else
                            {
                                ApplyState(doc, ObjectVisibility.Hidden, obj);
                            }
                        }
                    }

                    RhinoApp.WriteLine($"객체포커스: {selectedIds.Count}개 제외 객체, {this._savedVisibility.Count}개 객체 숨김");
                }
                else if (this._savedVisibility.Count > 0)
                {
                    using (var undoRecord = new UndoRecords.Record(Strings.RestoreFocusUndoName(), doc))
                    {
                        var tag = new UndoState(this._savedVisibility);
                        doc.AddCustomUndoEvent(Strings.RestoreFocusUndoName(), Undo, tag);

                        foreach (var obj in objects)
                        {
                            // Objects with no record, such as those added after the focus, are
                            // made normal. Recorded objects that are already normal are left
                            // alone. Every other object goes back to its stored state.
                            if (!this._savedVisibility.TryGetValue(obj.Id, out var state))
                            {
                                ApplyState(doc, ObjectVisibility.Normal, obj);
                                continue;
                            }
                            else if (obj.IsNormal)
                            {
                                continue;
                            }

                            ApplyState(doc, state, obj);
                        }
                    }

                    RhinoApp.WriteLine($"객체포커스: {this._savedVisibility.Count}개 객체 복구");
                    // Clearing after the restore lets the next focus record fresh states. The undo
                    // tag above already holds the entries as they were before this restore.
                    this._savedVisibility.Clear();
                }
                else
                {
                    RhinoApp.WriteLine("객체포커스: 이미 모든 객체 활성화");
                }
            }

            doc.Views.Redraw();
            return Result.Success;
        }

        /// <summary>
        /// Replaces _savedVisibility with the snapshot taken before the undone run, then clears
        /// redo records so that run cannot be redone. Tags of any other type are ignored.
        /// </summary>
        public void Undo(object sender, CustomUndoEventArgs args)
        {
            if (args.Tag is UndoState tag)
            {
                this._savedVisibility.Clear();

                foreach (var entry in tag.Entries)
                {
                    this._savedVisibility[entry.Key] = entry.Value;
                }

                args.Document.ClearRedoRecords();
            }
        }

        /// <summary>
        /// Checks locked first, then hidden. Anything else counts as Normal.
        /// </summary>
        private static ObjectVisibility GetState(Rhino.DocObjects.RhinoObject rhinoObject)
        {
            if (rhinoObject.IsLocked)
                return ObjectVisibility.Locked;
            if (rhinoObject.IsHidden)
                return ObjectVisibility.Hidden;
            return ObjectVisibility.Normal;
        }

        /// <summary>
        /// Each case returns early when the object is already in the target state. Otherwise it
        /// first clears the conflicting mode: going to Locked shows a hidden object first, going to
        /// Hidden unlocks a locked one first, and going to Normal unlocks before showing.
        /// </summary>
        private static void ApplyState(RhinoDoc doc, ObjectVisibility state, Rhino.DocObjects.RhinoObject rhinoObject)
        {
            switch (state)
            {
                case ObjectVisibility.Locked:
                    if (rhinoObject.IsLocked)
                    {
                        return;
                    }

                    var objRef1 = new Rhino.DocObjects.ObjRef(rhinoObject);

                    if (rhinoObject.IsHidden)
                    {
                        doc.Objects.Show(objRef1, true);
                    }

                    doc.Objects.Lock(objRef1, true);
                    objRef1.Dispose();
                    break;

                case ObjectVisibility.Hidden:
                    if (rhinoObject.IsHidden)
                    {
                        return;
                    }

                    var objRef2 = new Rhino.DocObjects.ObjRef(rhinoObject);

                    if (rhinoObject.IsLocked)
                    {
                        doc.Objects.Unlock(objRef2, true);
                    }

                    doc.Objects.Hide(objRef2, true);
                    objRef2.Dispose();
                    break;

                case ObjectVisibility.Normal:
                    if (rhinoObject.IsNormal)
                    {
                        return;
                    }

                    var objRef3 = new Rhino.DocObjects.ObjRef(rhinoObject);

                    if (rhinoObject.IsLocked)
                    {
                        doc.Objects.Unlock(objRef3, true);
                    }

                    doc.Objects.Show(objRef3, true);
                    objRef3.Dispose();
                    break;
            }
        }

        /// <summary>
        /// Fixed copy of the dictionary's pairs, taken by ToArray when the struct is built. Later
        /// changes to _savedVisibility do not alter it.
        /// </summary>
        private readonly struct UndoState
        {
            private readonly KeyValuePair<Guid, ObjectVisibility>[] _entries;

            public KeyValuePair<Guid, ObjectVisibility>[] Entries => this._entries;

            public UndoState(Dictionary<Guid, ObjectVisibility> visibility) =>
                this._entries = visibility.ToArray();
        }
    }
}
