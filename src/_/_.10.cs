using Rhino;
using Rhino.DocObjects;
using System;
using System.Linq;

namespace 봕;

internal class 봉 : 뵊.봐
{
    private readonly ai _runner;
    private bool _needUndoUpdated = false;

    public 봉(ai runner) : base(runner)
    {
        _runner = runner;
    }

    protected override void 뵊(RhinoObject[] objs)
    {
        if (objs.Length == 0)
            return;

        foreach (var obj in objs)
            _runner.봕().봕(obj, global::뵊.볳.뵈 | global::뵊.볳.볺, true, true);

        using (new global::뵊.봺.ae($"{a.bl.뵔뵆()}{((global::뵊.뵝)_runner).볪()}{a.bl.뵆봆()}", ((global::뵊.뵝)_runner).봁()))
        {
            ((global::뵊.뵝)_runner).봁().AddCustomUndoEvent(
            $"{a.bl.뵔뵆()}{((global::뵊.뵝)_runner).볪()}{a.bl.뵆봆()}",
            OnUndoHide,
            objs.Select(x=>x.Id).ToArray());
        }
    }

    private void OnUndoHide(object? sender, Rhino.Commands.CustomUndoEventArgs args)
    {
        if (args.Tag is not Guid[] arry)
            return;
        if (_runner.뵀().뵊(arry, out var objs) == false)
            return;

        foreach (var item in objs)
            _runner.봕().뵊(item, global::뵊.볳.뵈 | global::뵊.볳.볺, true, false);
        ((global::뵊.뵝)_runner).봁().ClearRedoRecords();
    }

    public void 봕()
    {
        if (_runner.뵀().뵊(_runner.봕().뵈(), out var objs))
        {
            global::뵊.봽.뵊<RhinoObject>(objs, RestoreObject);
            _needUndoUpdated = true;
        }
    }

    public void 봚()
    {
        if (_needUndoUpdated)
        {
            ((global::뵊.뵝)_runner).봁().AddCustomUndoEvent(
            $"{a.bl.뵔봴()}{((global::뵊.뵝)_runner).볪()}",
            UndoData.OnUndoClearInitialRestore,
            new UndoData(((global::뵊.뵝)_runner).봁(), _runner.봕().뵈()));
        }
    }

    private void RestoreObject(RhinoObject rObj)
    {
        _runner.뵀().뵈(rObj);
        _runner.봕().봚().Remove(rObj.Id);

        ((global::뵊.뵝)_runner).볦()?.봕().봕(rObj, global::뵊.볳.봚, true, true);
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

        private void Restore()
        {
            _doc.ClearRedoRecords();
            // Remove all the objects we added to the document
            foreach (var id in _ids)
            {
                using var obj = new Rhino.DocObjects.ObjRef(id);
                _doc.Objects.Delete(obj, true, true);
            }
        }

        public static void OnUndoClearInitialRestore(object? sender, Rhino.Commands.CustomUndoEventArgs args)
        {
            if (args.Tag is not UndoData data)
                return;
            data.Restore();
        }
    }
}
