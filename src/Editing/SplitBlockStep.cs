using Rhino;
using Rhino.DocObjects;
using System;
using System.Linq;

namespace AlnoNor.Editing;

internal class SplitBlockStep : RemoveObjectsStepBase
{
    private readonly BlockEditSession _runner;
    private bool _needUndoUpdated = false;

    public SplitBlockStep(BlockEditSession runner) : base(runner)
    {
        _runner = runner;
    }

    protected override void ProcessObjects(RhinoObject[] objs)
    {
        if (objs.Length == 0)
            return;

        foreach (var obj in objs)
            _runner.GetStateTracker().AddState(obj, EditFlags.Hidden | EditFlags.Removed, true, true);

        using (new UndoRecords.Record($"{Strings.RemoveObjectsUndoPrefix()}{_runner.GetDisplayName()}{Strings.ClosingParenthesis()}", _runner.GetDocument()))
        {
            _runner.GetDocument().AddCustomUndoEvent(
            $"{Strings.RemoveObjectsUndoPrefix()}{_runner.GetDisplayName()}{Strings.ClosingParenthesis()}",
            OnUndoHide,
            objs.Select(x=>x.Id).ToArray());
        }
    }

    private void OnUndoHide(object? sender, Rhino.Commands.CustomUndoEventArgs args)
    {
        if (args.Tag is not Guid[] ids)
            return;
        if (_runner.GetObjectModeController().TryFind(ids, out var objs) == false)
            return;

        foreach (var item in objs)
            _runner.GetStateTracker().RemoveState(item, EditFlags.Hidden | EditFlags.Removed, true, false);
        _runner.GetDocument().ClearRedoRecords();
    }

    public void ReleaseRemovedObjects()
    {
        if (_runner.GetObjectModeController().TryFind(_runner.GetStateTracker().PinnedIds(), out var objs))
        {
            EnumerableExtensions.ForEach(objs, ReleaseObject);
            _needUndoUpdated = true;
        }
    }

    public void AddReleaseUndo()
    {
        if (_needUndoUpdated)
        {
            _runner.GetDocument().AddCustomUndoEvent(
            $"{Strings.RestorePinnedObjectsUndoPrefix()}{_runner.GetDisplayName()}",
            UndoData.OnReleaseUndone,
            new UndoData(_runner.GetDocument(), _runner.GetStateTracker().PinnedIds()));
        }
    }

    private void ReleaseObject(RhinoObject rObj)
    {
        _runner.GetObjectModeController().Show(rObj);
        _runner.GetStateTracker().EditableIds().Remove(rObj.Id);

        _runner.GetPrevious()?.GetStateTracker().AddState(rObj, EditFlags.Created, true, true);
    }

    readonly struct UndoData
    {
        private readonly RhinoDoc _doc;
        private readonly Guid[] _ids;

        public UndoData(RhinoDoc rhinoDoc, System.Collections.Generic.IEnumerable<Guid> ids)
        {
            _ids = ids.ToArray();
            _doc = rhinoDoc;
        }

        private void DeleteAddedObjects()
        {
            _doc.ClearRedoRecords();
            // Remove all the objects we added to the document
            foreach (var id in _ids)
            {
                using var obj = new Rhino.DocObjects.ObjRef(id);
                _doc.Objects.Delete(obj, true, true);
            }
        }

        public static void OnReleaseUndone(object? sender, Rhino.Commands.CustomUndoEventArgs args)
        {
            if (args.Tag is not UndoData data)
                return;
            data.DeleteAddedObjects();
        }
    }
}
