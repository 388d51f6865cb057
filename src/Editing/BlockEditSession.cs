/*
 * Holds one in-place block edit session and wires its parts together. The constructor builds each
 * helper around this session and the picked instance, and the overridden hooks run on entry,
 * reopen, save, cancel and exit. On entry, definition members are placed into the document at the
 * instance transform and tracked originals are hidden. Saving writes the edited objects back to
 * the definition, cancelling deletes the pinned objects without writing, and exit reverses the
 * display changes.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Collections.Generic;
namespace AlnoNor.Editing {
  internal class BlockEditSession : EditSession {
    private readonly EditedBlock editedBlock;
    private readonly BlockMemberPlacer placer;
    private readonly OriginEditor originEditor;
    private bool createsNewDefinition;
    private readonly NameHandler nameHandler;
    private readonly EditStateTracker stateTracker;
    private readonly CPlaneAligner cplaneAligner;
    private readonly InstanceBoundsCollector instanceBoundsCollector;
    /// <summary>
    /// Holds only the picked instance's id, returned as the session's edited objects.
    /// </summary>
    private readonly IEnumerable<Guid> instanceIds;
    private readonly AddObjectsStep addObjectsStep;
    private readonly SplitBlockStep splitBlockStep;
    private readonly EditMode editMode;
    private readonly ObjectOperations objectOperations;
    public EditedBlock GetEditedBlock() {
      return this.editedBlock;
    }

    public BlockMemberPlacer GetMemberPlacer() {
      return this.placer;
    }

    public OriginEditor GetOriginEditor() {
      return this.originEditor;
    }

    public bool CreatesNewDefinition() {
      return this.createsNewDefinition;
    }

    public void SetCreatesNewDefinition(bool value) {
      this.createsNewDefinition = value;
    }

    public override NameHandler GetNameHandler() {
      return this.nameHandler;
    }

    public override EditStateTracker GetStateTracker() {
      return this.stateTracker;
    }

    public CPlaneAligner GetCPlaneAligner() {
      return this.cplaneAligner;
    }

    public InstanceBoundsCollector GetInstanceBoundsCollector() {
      return this.instanceBoundsCollector;
    }

    protected override IEnumerable<Guid> GetEditedObjectIds() {
      return this.instanceIds;
    }

    public override AddObjectsStepBase GetAddObjectsStep() {
      return this.addObjectsStep;
    }

    public override RemoveObjectsStepBase GetRemoveObjectsStep() {
      return this.splitBlockStep;
    }

    public override EditMode GetEditMode() {
      return this.editMode;
    }

    public override ObjectOperations GetObjectOperations() {
      return this.objectOperations;
    }

    /// <summary>
    /// EditedBlock is built first because the CPlaneAligner constructor reads its instance
    /// transform; the session's space comes from the instance.
    /// </summary>
    public BlockEditSession(RhinoDoc doc, InstanceObject instance) : base(EditKind.Block, doc, instance.Attributes.Space) {
      this.editedBlock = new EditedBlock(instance);
      this.objectOperations = new ObjectOperations(this);
      this.instanceBoundsCollector = new InstanceBoundsCollector(this);
      this.placer = new BlockMemberPlacer(this);
      this.originEditor = new OriginEditor(this);
      this.addObjectsStep = new AddObjectsStep(this);
      this.splitBlockStep = new SplitBlockStep(this);
      this.nameHandler = new RenameDefinitionStep(this);
      this.instanceIds = new Guid[] { instance.Id };
      this.editMode = new InstanceEditMode(this);
      this.stateTracker = new EditStateTracker(this);
      this.cplaneAligner = new CPlaneAligner(this);
      // Passes the serial number that the document's next undo record will get to
      // UndoRecords.InheritRecord.
      UndoRecords.InheritRecord(doc.NextUndoRecordSerialNumber);
    }

    /// <summary>
    /// When the session becomes current again, bounds are collected once more and the tracked
    /// locked and hidden ids are locked and hidden again.
    /// </summary>
    protected override void OnReopen() {
      this.GetInstanceBoundsCollector().Collect();
      this.GetObjectModeController().Lock(this.GetStateTracker().LockedIds());
      this.GetObjectModeController().Hide(this.GetStateTracker().HiddenIds());
    }

    /// <summary>
    /// Leftover temporary objects are removed before members are placed, and bounds are collected
    /// after placing; usage 104 is recorded in addition to 101 when IsNestedInSameKind() is true.
    /// </summary>
    protected override void OnEnter() {
      this.GetStateTracker().DeleteTemporaryObjects();
      this.GetOutsideObjectsDisplay().ApplyOutsideMode(false);
      this.GetMemberPlacer().PlaceMembers(this.GetEditedBlock());
      this.GetObjectModeController().Hide(this.GetStateTracker().OriginalIds());
      this.GetOriginEditor().AddOriginMarker(this.GetEditedBlock().GetInstanceTransform());
      this.GetInstanceBoundsCollector().Collect();
      this.GetCPlaneAligner().AlignCPlanes(base.GetDocument());
      UsageReporter.Record((UsageId) 101);
      if(this.IsNestedInSameKind()) {
        UsageReporter.Record((UsageId) 104);
      }
    }

    /// <summary>
    /// The edited objects are collected before moved originals and removed objects change state.
    /// When the origin was moved, tracking and outside display are reset and the instance is shown
    /// before the objects are checked.
    /// </summary>
    protected override void OnSave() {
      RhinoObject[] editedObjects = BriroNoSave.CollectEditedObjects(this);
      UndoRecords.ClearRecords(base.GetDocument());
      this.addObjectsStep.RestoreMovedOriginals();
      this.splitBlockStep.ReleaseRemovedObjects();
      if(this.GetOriginEditor().HasTransform()) {
        this.GetStateTracker().RemoveAllEntries();
        this.GetOutsideObjectsDisplay().RestoreOutsideObjects();
        this.GetObjectModeController().Show(this.GetEditedBlock().GetInstanceId());
      }
      BriroNoSave.CheckEditedObjects(this, editedObjects);
      // Deleting moved originals, the release undo, the write to the definition and, when anything
      // was edited, the origin transform and pending name all run inside one SharedRecord opened
      // with the save label.
      using(new UndoRecords.SharedRecord(Strings.BlockSaveUndoPrefix() + base.GetDisplayName(), base.GetDocument())) {
        this.addObjectsStep.DeleteMovedOriginals();
        this.splitBlockStep.AddReleaseUndo();
        BriroNoSave.SaveToDefinition(this, editedObjects);
        if(0 != editedObjects.Length) {
          this.GetOriginEditor().ApplyTransform();
          this.GetNameHandler().ApplyPendingName();
        }
      }
      UndoRecords.NextRecord();
      // The working copies are deleted only after the definition has been written.
      this.GetObjectModeController().Delete(editedObjects);
      RhinoApp.WriteLine(Messages.BlockSaved());
    }

    /// <summary>
    /// Discards the edit: clears UndoRecords, resets the moved originals' visibility and deletes
    /// the pinned ids; the definition is not written.
    /// </summary>
    protected override void OnCancel() {
      UndoRecords.ClearRecords(base.GetDocument());
      this.addObjectsStep.RestoreMovedOriginals();
      this.GetObjectModeController().Delete(this.GetStateTracker().PinnedIds());
      RhinoApp.WriteLine(Messages.BlockEditCancelled());
    }

    /// <summary>
    /// Reverses the entry steps: saved construction planes come back, temporary objects and
    /// tracking entries go, outside objects and the instance are shown again, and the editable
    /// working objects are deleted.
    /// </summary>
    protected override void OnExit() {
      this.GetCPlaneAligner().RestoreCPlanes(base.GetDocument());
      this.GetStateTracker().DeleteTemporaryObjects();
      this.GetStateTracker().RemoveAllEntries();
      this.GetOutsideObjectsDisplay().RestoreOutsideObjects();
      this.GetObjectModeController().Show(this.GetEditedBlock().GetInstanceId());
      this.GetObjectModeController().Delete(this.GetStateTracker().EditableIds());
    }
  }
}
