/*
 * Adds outside objects into the block being edited and keeps that step undoable. Picking is
 * limited to tracked outside objects that are not instances of a definition on the edit stack.
 * Each picked object is duplicated; the copy is tracked as created and added, and for a move the
 * source is tracked as a hidden moved original. A custom undo event removes the copies and puts
 * the sources back. When the session saves, RestoreMovedOriginals resets the sources' visibility
 * and DeleteMovedOriginals then deletes them, keeping snapshots that RestoreRecord.Restore replays
 * on undo.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
namespace AlnoNor.Editing {
  internal class AddObjectsStep : AddObjectsStepBase {
    private readonly BlockEditSession session;
    public AddObjectsStep(BlockEditSession owner) : base(owner) {
      this.session = owner;
    }

    /// <summary>
    /// Works on copies so the picked objects stay where they are; handled is left false on every
    /// path. Example: with move set, picking two objects gives two copies tracked as Created|Added
    /// and two sources tracked as Hidden|MovedOriginal.
    /// </summary>
    protected override void ApplyPicked(bool move, RhinoObject[] objects, out bool handled)
    {
      handled = false;
      if(objects.Length == 0) {
        return;
      }

      var duplicates = new List<Guid>();
      var originals = new List<Guid>();
      // The copies are removed from all their groups below, so the user is told once if any picked
      // object is grouped.
      if(objects.Any(i => i.Attributes.GroupCount > 0)) {
        Rhino.UI.Dialogs.ShowMessage(Messages.GroupedObjectsUngroupedOnAdd(), Messages.DialogTitleNotice());
      }

      foreach(RhinoObject o in objects) {
        // The copy's id is recorded even if it cannot be found afterwards; the source is tracked
        // only when its copy was found.
        Guid id = this.session.GetDocument().Objects.Duplicate(o);
        duplicates.Add(id);
        if(this.session.GetObjectModeController().TryFind(id, out RhinoObject r)) {
          // CommitChanges writes the ungrouped attributes back to the document object.
          r.Attributes.RemoveFromAllGroups();
          r.CommitChanges();
          this.session.GetStateTracker().AddState(r, EditFlags.Created | EditFlags.Added, false, true);

          if(move) {
            originals.Add(o.Id);
            this.session.GetStateTracker().AddState(o, EditFlags.Hidden | EditFlags.MovedOriginal, true, true);
          }
        }
      }

      // ToArray copies both lists, so the undo tag holds a fixed snapshot of this one pick.
      var record = new DuplicateRecord(duplicates, originals);
      // The custom event registered inside this named record runs OnDuplicateUndo with the
      // snapshot as its tag.
      using(new UndoRecords.Record(Strings.BlockAddObjectsUndoPrefix() + this.session.GetDisplayName() + Strings.ClosingParenthesis(), this.session.GetDocument())) {
        this.session.GetDocument().AddCustomUndoEvent(Strings.BlockAddObjectsUndoPrefix() + this.session.GetDisplayName() + Strings.ClosingParenthesis(), new EventHandler<CustomUndoEventArgs>(this.OnDuplicateUndo), record);
      }
    }

    /// <summary>
    /// Undoes one add: deletes the copies that still exist and drops their tracked state, then
    /// removes the moved-original marks from the sources and sets them to Locked when the outside
    /// mode is Locked and to Hidden otherwise.
    /// </summary>
    private void OnDuplicateUndo(object sender, CustomUndoEventArgs e)
    {
      if(e.Tag is DuplicateRecord record) {
        if(this.session.GetObjectModeController().TryFind(record.Duplicates(), out RhinoObject[] duplicates)) {
          this.session.GetObjectModeController().Delete(duplicates);
          foreach(RhinoObject r in duplicates) {
            this.session.GetStateTracker().ClearStates(r);
          }
        }

        if(this.session.GetObjectModeController().TryFind(record.Originals(), out RhinoObject[] originals)) {
          ObjectVisibility mode = this.session.GetInstanceModeSwitch().CurrentMode() == OutsideMode.Locked ? ObjectVisibility.Locked : ObjectVisibility.Hidden;
          foreach(RhinoObject r in originals) {
            this.session.GetStateTracker().RemoveState(r, EditFlags.Hidden | EditFlags.MovedOriginal, false, false);
            this.session.GetObjectModeController().SetVisibility(mode, r.Id);
          }
        }

        // The handler changes the document itself, so redo records are dropped and the add cannot
        // be redone.
        this.session.GetDocument().ClearRedoRecords();
      }
    }

    /// <summary>
    /// Splits the tracked outside objects that still exist and are not deleted into two sets:
    /// instances of any definition on the edit stack and lights are excluded, and everything else
    /// is a candidate.
    /// </summary>
    protected override HashSet<RhinoObject> CollectCandidates(out HashSet<RhinoObject> excluded)
    {
      HashSet<RhinoObject> editable = new HashSet<RhinoObject>();
      excluded = new HashSet<RhinoObject>();
      foreach(Guid id in this.session.GetStateTracker().OutsideObjects().Keys) {
        if(this.session.GetObjectModeController().TryFind(id, out RhinoObject obj) && !obj.IsDeleted) {
          if(this.session.GetEditedBlock().IsEditedDefinitionInstance(obj) || obj.ObjectType == ObjectType.Light) {
            excluded.Add(obj);
          } else {
            editable.Add(obj);
          }
        }
      }
      return editable;
    }

    protected override Rhino.Input.Custom.GetObjectGeometryFilter GetGeometryFilter()
    {
      return new Rhino.Input.Custom.GetObjectGeometryFilter(this.FilterEditable);
    }

    /// <summary>
    /// Pick filter using the same stack rule as CollectCandidates, without the light or deleted
    /// tests; an object passes only if its id is a key of the tracked outside objects.
    /// </summary>
    private bool FilterEditable(RhinoObject obj, Rhino.Geometry.GeometryBase geometry, ComponentIndex componentIndex)
    {
      return this.session.GetEditedBlock().IsEditedDefinitionInstance(obj) == false && this.session.GetStateTracker().OutsideObjects().ContainsKey(obj.Id);
    }

    /// <summary>
    /// Undo handler for DeleteMovedOriginals; a null or empty tag does nothing, otherwise every
    /// record is restored within ObjectEventWatcher.IgnoreScope.
    /// </summary>
    private void OnRestoreUndo(object sender, CustomUndoEventArgs e)
    {
      RestoreRecord[] records = e.Tag as RestoreRecord[];
      if(records != null && 0 != records.Length) {
        using(new ObjectEventWatcher.IgnoreScope()) {
          EnumerableExtensions.ForEach(records, i => i.Restore());
        }
      }
    }

    /// <summary>
    /// Sets each marked object that still exists back to its recorded outside visibility; marked
    /// ids with no recorded visibility are skipped.
    /// </summary>
    public void RestoreMovedOriginals()
    {
      foreach(Guid id in this.session.GetStateTracker().MarkedIds()) {
        if(this.session.GetObjectModeController().TryFind(id, out RhinoObject obj) && this.session.GetStateTracker().OutsideObjects().TryGetValue(id, out ObjectVisibility mode)) {
          this.session.GetObjectModeController().SetVisibility(mode, id);
        }
      }
    }

    #region 언두 추가
    /// <summary>
    /// Takes a RestoreRecord of each marked original before deleting it so undo can bring it back;
    /// one undo event covers all of them, and none is added when no marked object was found.
    /// </summary>
    public void DeleteMovedOriginals()
    {
      if(this.session.GetStateTracker().MarkedIds().Count == 0) {
        return;
      }
      var records = new List<RestoreRecord>();
      foreach(Guid id in this.session.GetStateTracker().MarkedIds()) {
        if(this.session.GetObjectModeController().TryFind(id, out RhinoObject original)) {
          records.Add(new RestoreRecord(original));
          this.session.GetObjectModeController().Delete(original);
        }
      }
      if(records.Count > 0) {
        this.session.GetDocument().AddCustomUndoEvent(Strings.DeleteMovedOriginalsUndoPrefix() + this.session.GetDisplayName() + Strings.ClosingParenthesis(), new EventHandler<CustomUndoEventArgs>(this.OnRestoreUndo), records.ToArray());
      }
    }
    #endregion

    /// <summary>
    /// Undo tag for one add: ids of the created copies and of the sources that were moved.
    /// </summary>
    private readonly struct DuplicateRecord
    {
      private readonly Guid[] duplicates;
      private readonly Guid[] originals;

      public Guid[] Duplicates() {
        return this.duplicates;
      }

      public Guid[] Originals() {
        return this.originals;
      }

      public DuplicateRecord(IEnumerable<Guid> duplicates, IEnumerable<Guid> originals)
      {
        this.duplicates = duplicates.ToArray();
        this.originals = originals.ToArray();
      }
    }

    /// <summary>
    /// Undo snapshot of one deleted original: its document, the object itself and its stored edit
    /// record.
    /// </summary>
    private readonly struct RestoreRecord
    {
      private readonly RhinoDoc doc;
      private readonly RhinoObject target;
      private readonly EditRecord editRecord;

      public RestoreRecord(RhinoObject original)
      {
        this.doc = original.Document;
        this.target = original;
        // A stored record carrying another object's id is discarded and the default value kept;
        // Restore acts only when the record reports itself valid.
        if(ObjectDataExtensions.TryGetEditRecord(original, out EditRecord stored) && stored.GetObjectId() == original.Id) {
          this.editRecord = stored;
        } else {
          this.editRecord = default(EditRecord);
        }
      }

      /// <summary>
      /// Undeletes the object only when its edit record has an entry for the level just above the
      /// current stack top, then strips entries deeper than the current session, or all edit data
      /// when no session is open, and reapplies the outside state saved at that level.
      /// </summary>
      public void Restore()
      {
        // Example: with one session on the stack TopIndex() is 0, so depth is 1; the record then
        // needs at least two entries, and entry 1 supplies the flags.
        var depth = StateStack.TopIndex() + 1;
        if(this.editRecord.IsValid()) {
          if(depth < this.editRecord.GetEntries().Length) {
            this.doc.Objects.Undelete(this.target.RuntimeSerialNumber);
            RhinoObject rhinoObject = this.doc.Objects.FindId(this.target.Id);
            if(rhinoObject != null) {
              EditSession editSession = StateStack.Current();
              if(editSession == null) {
                ObjectDataExtensions.ClearEditData(rhinoObject);
              } else {
                editSession.GetObjectOperations().RemoveDeeperEntries(rhinoObject);
              }
              EditFlags flags = this.editRecord.GetEntries()[depth].GetMask();
              // Only one state is applied: hidden is checked first, then locked, then normal, and
              // each is applied only when the object is not already in it.
              bool wasHidden = flags.HasFlag(EditFlags.OutsideHidden);
              if(wasHidden && rhinoObject.IsHidden == false) {
                var objRef = new ObjRef(rhinoObject);
                this.doc.Objects.Unlock(objRef, true);
                this.doc.Objects.Hide(objRef, true);
                objRef.Dispose();
                return;
              }

              bool wasLocked = flags.HasFlag(EditFlags.OutsideLocked);
              if(wasLocked && rhinoObject.IsLocked == false) {
                var objRef = new ObjRef(rhinoObject);
                this.doc.Objects.Show(objRef, true);
                this.doc.Objects.Lock(objRef, true);
                objRef.Dispose();
                return;
              }

              bool wasNormal = flags.HasFlag(EditFlags.OutsideNormal);
              if(wasNormal && rhinoObject.IsNormal == false) {
                var objRef = new ObjRef(rhinoObject);
                this.doc.Objects.Unlock(objRef, true);
                this.doc.Objects.Show(objRef, true);
                objRef.Dispose();
              }
            }
          }
        }
      }
    }
  }
}
