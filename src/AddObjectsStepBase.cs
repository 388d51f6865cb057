using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace AlnoNor
{
    internal abstract class AddObjectsStepBase
    {
        private readonly EditSession _session;
        protected abstract void ApplyPicked(bool move, RhinoObject[] picked, out bool applied);
        protected abstract HashSet<Rhino.DocObjects.RhinoObject> CollectCandidates(out HashSet<Rhino.DocObjects.RhinoObject> others);
        public AddObjectsStepBase(EditSession session)
        {
            _session = session;
        }
        protected virtual GetObjectGeometryFilter GetGeometryFilter()
        {
            return IsOutsideObject;
        }
        public void Run()
        {
            RhinoApp.WriteLine(Messages.AddObjectsCaption());
            HashSet<RhinoObject> candidates = CollectCandidates(out HashSet<RhinoObject> others);
            if (_session.GetInstanceModeSwitch().CurrentMode() == OutsideMode.Locked)
            {
                candidates.RemoveWhere((RhinoObject i) => i.IsHidden);
            }
            if (candidates.Count == 0)
            {
                Rhino.UI.Dialogs.ShowMessage(Messages.NoObjectsToAdd(), Messages.CancelLabel());
                return;
            }
            Dictionary<RhinoObject, ObjectVisibility> savedVisibility = new Dictionary<RhinoObject, ObjectVisibility>();
            if (_session.GetInstanceModeSwitch().CurrentMode() != OutsideMode.Locked)
            {
                foreach (RhinoObject i in _session.GetStateTracker().EditableObjects())
                {
                    savedVisibility[i] = _session.GetObjectModeController().GetVisibility(i);
                    _session.GetObjectModeController().Hide(i);
                }
            }
            else
            {
                foreach (RhinoObject i in _session.GetStateTracker().EditableObjects())
                {
                    savedVisibility[i] = _session.GetObjectModeController().GetVisibility(i);
                    _session.GetObjectModeController().Lock(i);
                }
            }
            if (_session.GetInstanceModeSwitch().CurrentMode() != OutsideMode.Locked)
            {
                bool offerOnlyNormal = !Preferences.Get(Preference.OfferHiddenOutsideOnAdd);
                foreach (RhinoObject other in others)
                {
                    if (other.IsLocked == false)
                    {
                        _session.GetObjectModeController().Hide(other);
                    }
                }
                foreach (RhinoObject item in candidates)
                {
                    if (offerOnlyNormal && _session.GetStateTracker().OutsideObjects().ContainsKey(item.Id))
                    {
                        if (_session.GetStateTracker().OutsideObjects()[item.Id] == ObjectVisibility.Normal)
                        {
                            _session.GetObjectModeController().Unhide(item);
                        }
                        continue;
                    }
                    _session.GetObjectModeController().Unhide(item);
                }
            }
            else
            {
                foreach (RhinoObject other in others)
                {
                    _session.GetObjectModeController().Lock(other);
                }
                foreach (RhinoObject candidate in candidates)
                {
                    _session.GetObjectModeController().Unlock(candidate);
                }
            }
            using (new InstanceEditDC.ConduitPause())
            {
                Result result = PickObjects(out RhinoObject[] picked, out bool move);
                bool applied = false;
                if (result == Result.Success)
                {
                    ApplyPicked(move, picked, out applied);
                }
                if (_session.GetInstanceModeSwitch().CurrentMode() == OutsideMode.Locked)
                {
                    foreach (RhinoObject candidate in candidates)
                    {
                        if (!applied || !picked.Any((RhinoObject i) => i.Id == candidate.Id))
                        {
                            _session.GetObjectModeController().Lock(candidate);
                        }
                    }
                }
                else
                {
                    foreach (RhinoObject candidate in candidates)
                    {
                        if (!applied || !picked.Any((RhinoObject i) => i.Id == candidate.Id))
                        {
                            _session.GetObjectModeController().Hide(candidate);
                        }
                    }
                }
                foreach (KeyValuePair<RhinoObject, ObjectVisibility> entry in savedVisibility)
                {
                    _session.GetObjectModeController().SetVisibility(entry.Value, entry.Key);
                }
            }
        }
        private Result PickObjects(out RhinoObject[] picked, out bool move)
        {
            string prompt = Messages.SelectObjectsToAddPrompt();
            GetObject getObject = new GetObject();
            getObject.SetCommandPrompt(prompt);
            move = Preferences.Get(Preference.AddObjectsMove);
            OptionToggle toggle = new OptionToggle(move, Messages.AddModeCopy(), Messages.AddModeMove());
            getObject.AddOptionToggle(Messages.AddModeOption(), ref toggle);
            getObject.SubObjectSelect = false;
            getObject.GroupSelect = true;
            getObject.ReferenceObjectSelect = false;
            GetObjectGeometryFilter filter = GetGeometryFilter();
            if (filter != null)
            {
                getObject.SetCustomGeometryFilter(filter);
            }
            GetResult getResult = GetResult.Option;
            while (getResult == GetResult.Option)
            {
                getResult = getObject.GetMultiple(1, 0);
            }
            List<RhinoObject> list = new List<RhinoObject>();
            if (getResult != GetResult.Object || getObject.ObjectCount == 0)
            {
                picked = list.ToArray();
                return Result.Failure;
            }
            move = toggle.CurrentValue;
            Preferences.Set(Preference.AddObjectsMove, move, true);
            for (int i = 0; i < getObject.ObjectCount; i++)
            {
                ObjRef objRef = getObject.Object(i);
                if (objRef != null)
                {
                    list.Add(objRef.Object());
                }
            }
            picked = list.ToArray();
            return Result.Success;
        }
        private bool IsOutsideObject(RhinoObject obj, GeometryBase geometry, ComponentIndex componentIndex)
        {
            return _session.GetStateTracker().OutsideObjects().ContainsKey(obj.Id);
        }
    }
}
