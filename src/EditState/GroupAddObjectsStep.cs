/*
 * Adds objects to a group edit and makes the addition undoable. Picked objects are either taken
 * over in place, by switching their edit flags after saving their prior record for undo, or
 * duplicated into the document with an undo that deletes the copies. CollectCandidates offers the
 * session's outside objects and keeps those flagged OutsideLocked apart. The nested ObjectState
 * and DuplicateUndo values travel as custom undo tags and do the restoring.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.UI;
using System;
using System.Collections.Generic;

namespace AlnoNor
{
    internal class GroupAddObjectsStep : AddObjectsStepBase
    {
        private readonly GroupEditSession owner;

        public GroupAddObjectsStep(GroupEditSession owner) : base(owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// recorded becomes true only on the in-place path; an empty array returns at once with
        /// nothing recorded.
        /// </summary>
        protected override void ApplyPicked(bool inPlace, RhinoObject[] objects, out bool recorded)
        {
            recorded = false;
            if (objects.Length == 0)
                return;

            if (inPlace)
            {
                var states = new List<GroupAddObjectsStep.ObjectState>();
                foreach (var o in objects)
                {
                    EditRecord data;
                    // Only objects whose edit record carries their own id are taken; the others
                    // stay unchanged and get no undo state.
                    if (ObjectDataExtensions.TryGetEditRecord(o, out data) && data.GetObjectId() == o.Id)
                    {
                        // The state is captured before the flags change, so undo can put the
                        // record back as it was.
                        states.Add(new GroupAddObjectsStep.ObjectState(o.Id, data, this.owner));
                        // Outside, Hidden and Locked are cleared and Added is set, which turns an
                        // outside object into an added member.
                        this.owner.GetStateTracker().RemoveState(o, EditFlags.Outside | EditFlags.Hidden | EditFlags.Locked, true, false);
                        this.owner.GetStateTracker().AddState(o, EditFlags.Added, true, true);
                    }
                }

                using (new UndoRecords.Record(Strings.GroupAddObjectsUndoPrefix() + this.owner.GetDisplayName() + Strings.ClosingParenthesis(), this.owner.GetDocument()))
                    this.owner.GetDocument().AddCustomUndoEvent(Strings.GroupAddObjectsUndoPrefix() + this.owner.GetDisplayName() + Strings.ClosingParenthesis(), this.OnStatesUndone, states.ToArray());

                recorded = true;
            }
            else
            {
                var guids = new List<Guid>();
                foreach (var o in objects)
                {
                    // Each copy's id is kept so the undo deletes exactly the duplicates; the
                    // originals are left as they are.
                    guids.Add(this.owner.GetDocument().Objects.Duplicate(o));
                }
                {
                    var undo = new GroupAddObjectsStep.DuplicateUndo(guids.ToArray());

                    using (new UndoRecords.Record(Strings.GroupAddObjectsUndoPrefix() + this.owner.GetDisplayName() + Strings.ClosingParenthesis(), this.owner.GetDocument()))
                        this.owner.GetDocument().AddCustomUndoEvent(Strings.GroupAddObjectsUndoPrefix() + this.owner.GetDisplayName() + Strings.ClosingParenthesis(), undo.OnUndo, undo);
                }
            }
        }

        /// <summary>
        /// The current depth is read from StateStack when the undo runs, not when the step was
        /// applied, so states are restored against whichever session is on top at that moment.
        /// </summary>
        private void OnStatesUndone(object sender, CustomUndoEventArgs args)
        {
            var states = args.Tag as GroupAddObjectsStep.ObjectState[];
            if (states != null)
            {
                var currentDepth = StateStack.TopIndex();
                foreach (var state in states)
                    state.Restore(args.Document, currentDepth);

                args.Document.ClearRedoRecords();
            }
        }

        protected override HashSet<RhinoObject> CollectCandidates(out HashSet<RhinoObject> flagged)
        {
            var candidates = new HashSet<RhinoObject>();
            flagged = new HashSet<RhinoObject>();

            foreach (var id in this.owner.GetStateTracker().OutsideObjects().Keys)
            {
                RhinoObject rhinoObject;
                // Ids that no longer resolve, or that point to deleted objects, are dropped.
                if (this.owner.GetObjectModeController().TryFind(id, out rhinoObject) && !rhinoObject.IsDeleted)
                {
                    if (ObjectDataExtensions.HasEditFlag(rhinoObject, EditFlags.OutsideLocked))
                        flagged.Add(rhinoObject);
                    else
                        candidates.Add(rhinoObject);
                }
            }

            return candidates;
        }

        struct ObjectState
        {
            private readonly Guid id;
            private readonly EditRecord data;
            private readonly GroupEditSession session;

            public ObjectState(Guid id, EditRecord data, GroupEditSession session)
            {
                this.id = id;
                this.data = data;
                this.session = session;
            }

            /// <summary>
            /// If the recording session is no longer on top, the object moves to the current depth,
            /// and the record entry one level deeper decides how it looks: OutsideLocked locks it,
            /// OutsideHidden hides it, and otherwise it leaves the edited group and is shown. If
            /// the depths match, the Added and Modified flags give way to the flags saved for this
            /// depth, and the object is locked or hidden according to the outside mode.
            /// </summary>
            public void Restore(Rhino.RhinoDoc doc, int currentDepth)
            {
                var rhinoObject = doc.Objects.FindId(this.id);
                if (rhinoObject == null)
                    return;

                if (this.session.GetDepth() != currentDepth)
                {
                    ObjectDataExtensions.SetDepth(rhinoObject, currentDepth);

                    var next = currentDepth + 1;
                    // Entries are indexed by depth. For example, at current depth 0 with two
                    // entries, entry 1 is checked; with a single entry the lookup is skipped and
                    // the object is ungrouped.
                    if (next < this.data.GetEntries().Length)
                    {
                        var nextFlags = this.data.GetEntries()[next].GetMask();
                        if (nextFlags.HasFlag(EditFlags.OutsideLocked))
                        {
                            this.session.GetObjectModeController().Lock(this.id);
                            return;
                        }
                        if (nextFlags.HasFlag(EditFlags.OutsideHidden))
                        {
                            this.session.GetObjectModeController().Hide(this.id);
                            return;
                        }
                    }
                    rhinoObject.Attributes.RemoveFromGroup(this.session.GetEditedGroup().GetGroupIndex());
                    rhinoObject.CommitChanges();
                    this.session.GetObjectModeController().Show(this.id);
                    return;
                }
                this.session.GetStateTracker().RemoveState(rhinoObject, EditFlags.Modified | EditFlags.Added, false, true);

                // State History
                var flags = this.data.GetEntries()[currentDepth].GetMask();
                this.session.GetStateTracker().AddState(rhinoObject, flags, true, true);

                if (this.session.GetInstanceModeSwitch().CurrentMode() == OutsideMode.Locked)
                {
                    this.session.GetObjectModeController().Lock(this.id);
                }
                else
                {
                    this.session.GetObjectModeController().Hide(this.id);
                }
            }
        }

        struct DuplicateUndo
        {
            private readonly Guid[] ids;

            public DuplicateUndo(Guid[] ids)
            {
                this.ids = ids;
            }

            /// <summary>
            /// The struct is read back from the tag instead of through this, so the copy stored
            /// with the undo event supplies the ids.
            /// </summary>
            public void OnUndo(object sender, CustomUndoEventArgs args)
            {
                // Undo
                if (args.Tag is GroupAddObjectsStep.DuplicateUndo undo)
                {
                    undo.DeleteObjects(args.Document);
                }
            }

            private void DeleteObjects(Rhino.RhinoDoc doc)
            {
                foreach (var guid in this.ids)
                {
                    var objRef = new ObjRef(guid);
                    doc.Objects.Delete(objRef, true, true);
                    // Each ObjRef is disposed right after its delete.
                    objRef.Dispose();
                }
            }
        }
    }
}
