using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;

namespace AlnoNor.EditObjects
{
    internal static class UndoAvailableCheck
    {
        public static void Start()
        {
            RhinoApp.EscapeKeyPressed -= Keyboard_EscapeKeyPressed;
            RhinoApp.EscapeKeyPressed += Keyboard_EscapeKeyPressed;
        }

        public static void End()
        {
            RhinoApp.EscapeKeyPressed -= Keyboard_EscapeKeyPressed;
        }

        private static void Keyboard_EscapeKeyPressed(object sender, EventArgs e)
        {
            if (EditControl.IsEditing())
            {
                if (!Command.InCommand())
                {
                    var briroNoObj = EditControl.GetEditObject();
                    if (EditStateCheck.IsState(ObjectState.Cancel))
                    {
                        ScriptUpdateHandler.QueueUpdate(CloseBriroNoClient.cnBlockCancel);
                        RhinoApp.ExecuteCommand(briroNoObj.TopDoc(), AlnoNor.Commands.EditorCommands.BlockCancelCommand.Instance.EnglishName);
                    }
                    else if (EditStateCheck.IsState(ObjectState.Save))
                    {
                        ScriptUpdateHandler.QueueUpdate(CloseBriroNoClient.cnBlockSave);
                        RhinoApp.ExecuteCommand(briroNoObj.TopDoc(), AlnoNor.Commands.EditorCommands.BlockSaveCommand.Instance.EnglishName);
                    }
                }
            }
            else
            {
                RhinoApp.WriteLine(Resources.StringResources.Message_EditObj_UnprepareUndoRedo);
                RhinoApp.EscapeKeyPressed -= Keyboard_EscapeKeyPressed;
            }
        }
    }

    internal class TempUndoManager
    {
        private readonly struct DuplicatedInfoDicHolder
        {
            private readonly KeyValuePair<Guid, EditObjectDrawState>[] mx;
            public KeyValuePair<Guid, EditObjectDrawState>[] Dict()
            {
                return mx;
            }
            public DuplicatedInfoDicHolder(
              Dictionary<Guid, EditObjectDrawState> duplicatedInfoDic)
            {
                mx = [.. duplicatedInfoDic];
            }
        }

        private readonly BaseEditObject mv;
        private readonly Dictionary<Guid, EditObjectDrawState> mw = [];

        public TempUndoManager(BaseEditObject baseEditObject)
        {
            mv = baseEditObject;
        }

        private void UndoAction(object sender, CustomUndoEventArgs e)
        {
            object tag = e.Tag;
            if (tag is DuplicatedInfoDicHolder)
            {
                var duplicatedInfoDicHolder = (DuplicatedInfoDicHolder)tag;
                mw.Clear();
                foreach (var keyValuePair in duplicatedInfoDicHolder.Dict())
                {
                    mw[keyValuePair.Key] = keyValuePair.Value;
                }
                e.Document.ClearRedoRecords();
            }
        }

        public void SetTempDuplicatedObjectsState(HashSet<Guid> selectedIds)
        {
            selectedIds.ExceptWith(mv.CurBlockInsts().BlockInstanceIds().Keys);
            if (selectedIds != null && selectedIds.Count > 0)
            {
                var objects = mv.CurBlockInsts().GetInstanceObjects();
                using (var editObjRecord = new UndoRecorder.Scope(Resources.StringResources.Message_EditObj_EditSelecteds + mv.Name + Resources.StringResources.Name_BriroNo, mv.TopDoc()))
                {
                    var dictHolder = new DuplicatedInfoDicHolder(mw);
                    mv.TopDoc().AddCustomUndoEvent(Resources.StringResources.Message_EditObj_EditSelecteds + mv.Name + Resources.StringResources.Name_BriroNo, new EventHandler<CustomUndoEventArgs>(UndoAction), dictHolder);
                    foreach (var rhinoObject in objects)
                    {
                        if (!mw.ContainsKey(rhinoObject.Id))
                        {
                            mw[rhinoObject.Id] = mv.EditObjectDrawFlag().GetCurrentEditObjectState(rhinoObject);
                        }
                        if (selectedIds.Contains(rhinoObject.Id))
                        {
                            mv.EditObjectDrawFlag().SetDuplicatedObjectsState(EditObjectDrawState.DrawForeground, rhinoObject);
                        }
                        else
                        {
                            mv.EditObjectDrawFlag().SetDuplicatedObjectsState(EditObjectDrawState.CurBlockInstsNormal, rhinoObject);
                        }
                    }
                    foreach (var edget in mv.CurBlockInsts().BlockInstanceIds())
                    {
                        mv.EditObjectDrawFlag().SetDuplicatedObjectsState(EditObjectDrawState.CurBlockInstsNormal, edget.Key);
                    }
                    return;
                }
            }
            if (mw.Count > 0)
            {
                using (var editObjRecord = new UndoRecorder.Scope(Resources.StringResources.Message_EditObj_EditSelectedsNoting + mv.Name + Resources.StringResources.Name_BriroNo, mv.TopDoc()))
                {
                    var dictHolder = new DuplicatedInfoDicHolder(mw);
                    mv.TopDoc().AddCustomUndoEvent(Resources.StringResources.Message_EditObj_EditSelectedsNoting + mv.Name + Resources.StringResources.Name_BriroNo, new EventHandler<CustomUndoEventArgs>(UndoAction), dictHolder);
                    DoInTemporyChanged();
                }
            }
        }

        private void DoInTemporyChanged()
        {
            if (mw.Count > 0)
            {
                mv.EditingStateDraw().UpdateObjStateDrawToFlagState(false);

                foreach (var rhinoObject in mv.CurBlockInsts().GetInstanceObjects())
                {
                    if (!mw.TryGetValue(rhinoObject.Id, out var originalState))
                    {
                        mv.EditObjectDrawFlag().SetDuplicatedObjectsState(EditObjectDrawState.DrawForeground, rhinoObject);
                    }
                    else if (!rhinoObject.IsNormal)
                    {
                        mv.EditObjectDrawFlag().SetDuplicatedObjectsState(originalState, rhinoObject);
                    }

                }
                mw.Clear();
            }
        }

        public void WithdrawTempGeometry()
        {
            DoInTemporyChanged();
        }
    }
}
