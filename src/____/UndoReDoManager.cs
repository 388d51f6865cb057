using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;

namespace 뵊
{
    internal static class 봌
    {
        private static uint startSerial;

        public static void 뵊()
        {
            startSerial = 볶.뵊().봁().NextUndoRecordSerialNumber;
            RhinoApp.EscapeKeyPressed -= Keyboard_EscapeKeyPressed;
            RhinoApp.EscapeKeyPressed += Keyboard_EscapeKeyPressed;
        }

        public static void 봕()
        {
            RhinoApp.EscapeKeyPressed -= Keyboard_EscapeKeyPressed;
        }

        private static void Keyboard_EscapeKeyPressed(object sender, EventArgs e)
        {
            if (볶.뵆())
            {
                if (!Command.InCommand())
                {
                    var briroNoObj = 볶.뵊();
                    if (briroNoObj.봁().NextUndoRecordSerialNumber <= startSerial)
                    {
                        RhinoApp.ExecuteCommand(briroNoObj.봁(), AlnoNor.Commands.EditorCommands.BlockCancelCommand.Instance.EnglishName);
                    }
                    else
                    {
                        RhinoApp.ExecuteCommand(briroNoObj.봁(), AlnoNor.Commands.EditorCommands.BlockSaveCommand.Instance.EnglishName);
                    }
                }
            }
            else
            {
                RhinoApp.WriteLine(AlnoNor.Resources.StringResources.Message_EditObj_UnprepareUndoRedo);
                RhinoApp.EscapeKeyPressed -= Keyboard_EscapeKeyPressed;
            }
        }
    }

    internal class 봼
    {
        private readonly struct DuplicatedInfoDicHolder
        {
            private readonly KeyValuePair<Guid, 뵑>[] mx;
            public KeyValuePair<Guid, 뵑>[] Dict()
            {
                return mx;
            }
            public DuplicatedInfoDicHolder(
              Dictionary<Guid, 뵑> duplicatedInfoDic)
            {
                mx = [.. duplicatedInfoDic];
            }
        }

        private readonly 뵝 mv;
        private readonly Dictionary<Guid, 뵑> mw = new Dictionary<Guid, 뵑>();

        public 봼(뵝 baseEditObject)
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

        public void 뵊(HashSet<Guid> selectedIds)
        {
            selectedIds.ExceptWith(mv.봕().볺().Keys);
            if (selectedIds != null && selectedIds.Count > 0)
            {
                var objects = mv.봕().뵣();
                using (var editObjRecord = new 봺.ae(AlnoNor.Resources.StringResources.Message_EditObj_EditSelecteds + mv.볪() + AlnoNor.Resources.StringResources.Name_BriroNo, mv.봁()))
                {
                    var dictHolder = new DuplicatedInfoDicHolder(mw);
                    mv.봁().AddCustomUndoEvent(AlnoNor.Resources.StringResources.Message_EditObj_EditSelecteds + mv.볪() + AlnoNor.Resources.StringResources.Name_BriroNo, new EventHandler<CustomUndoEventArgs>(UndoAction), dictHolder);
                    foreach (var rhinoObject in objects)
                    {
                        if (!mw.ContainsKey(rhinoObject.Id))
                        {
                            mw[rhinoObject.Id] = mv.뵀().봕(rhinoObject);
                        }
                        if (selectedIds.Contains(rhinoObject.Id))
                        {
                            mv.뵀().뵊(뵑.봕, rhinoObject);
                        }
                        else
                        {
                            mv.뵀().뵊(뵑.봚, rhinoObject);
                        }
                    }
                    return;
                }
            }
            if (mw.Count > 0)
            {
                using (var editObjRecord = new 봺.ae(AlnoNor.Resources.StringResources.Message_EditObj_EditSelectedsNoting + mv.볪() + AlnoNor.Resources.StringResources.Name_BriroNo, mv.봁()))
                {
                    var dictHolder = new DuplicatedInfoDicHolder(mw);
                    mv.봁().AddCustomUndoEvent(AlnoNor.Resources.StringResources.Message_EditObj_EditSelectedsNoting + mv.볪() + AlnoNor.Resources.StringResources.Name_BriroNo, new EventHandler<CustomUndoEventArgs>(UndoAction), dictHolder);
                    DoInTemporyChanged();
                }
            }
        }

        private void DoInTemporyChanged()
        {
            if (mw.Count > 0)
            {
                mv.봎().뵊(false);

                foreach (var rhinoObject in mv.봕().뵣())
                {
                    if (!mw.TryGetValue(rhinoObject.Id, out var originalState))
                    {
                        mv.뵀().뵊(뵑.봕, rhinoObject);
                    }
                    else if (!rhinoObject.IsNormal)
                    {
                        mv.뵀().뵊(originalState, rhinoObject);
                    }

                }
                mw.Clear();
            }
        }

        public void 봕()
        {
            DoInTemporyChanged();
        }
    }
}
