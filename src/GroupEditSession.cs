/*
 * Group version of the edit session: it snapshots the group and builds the group-specific helpers
 * the base class asks for. Entering detaches the members and subscribes the undo watcher, and
 * saving applies a pending name and regroups. Exit unsubscribes, clears the tracker entries and
 * restores the outside objects. The undo serial number captured at construction lets OnSave tell
 * whether only one undo record has been added since.
 */
using System;
using System.Collections.Generic;

namespace AlnoNor
{
    internal class GroupEditSession : EditSession
    {
        private readonly EditedGroup group;
        private readonly NameHandler nameHandler;
        private readonly AddObjectsStepBase addObjectsStep;
        private readonly RemoveObjectsStepBase removeObjectsStep;
        private readonly EditMode editMode;
        private readonly EditStateTracker stateTracker;
        private readonly GroupMembershipStep groupMembership;
        private readonly RegroupUndoWatcher undoWatcher;
        private readonly ObjectOperations objectOperations;
        private readonly uint undoSerialNumber;

        #region properties

        public EditedGroup GetEditedGroup()
        {
            return this.group;
        }

        public override NameHandler GetNameHandler()
        {
            return this.nameHandler;
        }

        public override AddObjectsStepBase GetAddObjectsStep()
        {
            return this.addObjectsStep;
        }

        public override RemoveObjectsStepBase GetRemoveObjectsStep()
        {
            return this.removeObjectsStep;
        }

        public override EditMode GetEditMode()
        {
            return this.editMode;
        }

        protected override IEnumerable<Guid> GetEditedObjectIds()
        {
            return this.GetEditedGroup().GetObjectIds();
        }

        public override EditStateTracker GetStateTracker()
        {
            return this.stateTracker;
        }

        public GroupMembershipStep GetGroupMembership()
        {
            return this.groupMembership;
        }

        public RegroupUndoWatcher GetUndoWatcher()
        {
            return this.undoWatcher;
        }

        public override ObjectOperations GetObjectOperations()
        {
            return this.objectOperations;
        }

        #endregion properties

        public GroupEditSession(Rhino.RhinoDoc doc, int groupIndex, Rhino.DocObjects.RhinoObject[] objects, Rhino.DocObjects.ActiveSpace space)
            : base(EditKind.Group, doc, space)
        {
            this.group = new EditedGroup(doc, groupIndex, objects);
            this.objectOperations = new GroupObjectOperations(this);
            this.nameHandler = new GroupNameHandler(this);
            this.editMode = new GroupEditMode(this);
            this.addObjectsStep = new GroupAddObjectsStep(this);
            this.removeObjectsStep = new GroupRemoveObjectsStep(this);
            this.groupMembership = new GroupMembershipStep(this);
            this.undoWatcher = new RegroupUndoWatcher(this);
            // Captured before any record is added; OnSave compares against it.
            this.undoSerialNumber = doc.NextUndoRecordSerialNumber;
            // The tracker is assigned last among the helpers, so GetStateTracker would return null
            // if called from any earlier helper constructor.
            this.stateTracker = new GroupStateTracker(this);
            UndoRecords.InheritRecord(this.undoSerialNumber);
        }

        protected override void OnReopen()
        {
            this.GetUndoWatcher().Subscribe();
            // Reopen skips the DetachObjects call and the usage records that OnEnter makes.
            this.GetOutsideObjectsDisplay().ApplyOutsideMode(false);
        }

        protected override void OnEnter()
        {
            this.GetGroupMembership().DetachObjects();
            this.GetUndoWatcher().Subscribe();
            this.GetOutsideObjectsDisplay().ApplyOutsideMode(false);
            UsageReporter.Record(UsageId.GroupEditStarted);
            if (this.IsNestedInSameKind())
                UsageReporter.Record(UsageId.NestedGroupEditStarted);
        }

        protected override void OnSave()
        {
            // For example, captured 40 and next now 41 means exactly one record was added since
            // construction, so the records are cleared through UndoRecords.ClearRecords.
            if (this.GetDocument().NextUndoRecordSerialNumber == this.undoSerialNumber + 1)
                UndoRecords.ClearRecords(this.GetDocument());

            // The name change goes into a shared undo record labelled with the session's display
            // name.
            if (this.GetNameHandler().HasUserDefinedName())
            {
                using (new UndoRecords.SharedRecord(Strings.GroupSaveUndoPrefix() + base.GetDisplayName(), this.GetDocument()))
                    this.GetNameHandler().ApplyPendingName();
            }

            this.GetGroupMembership().RegroupObjects();
        }

        protected override void OnCancel()
        {
            // Cancelling runs the same steps as saving, so members are regrouped and a
            // user-defined name is applied in both cases.
            this.OnSave();
        }

        /// <summary>
        /// Runs from the base FinishExit, before the session is popped.
        /// </summary>
        protected override void OnExit()
        {
            this.GetUndoWatcher().Unsubscribe();
            this.GetStateTracker().RemoveAllEntries();
            this.GetOutsideObjectsDisplay().RestoreOutsideObjects();
            this.GetDocument().Objects.UnselectAll();
        }
    }
}
