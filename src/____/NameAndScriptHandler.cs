using System;
using System.Text;
using Rhino.Commands;
using Rhino.DocObjects;

namespace AlnoNor.EditObjects
{
    internal abstract class BriroNoName
    {
        private readonly BaseEditObject mSelf;
        private string mUserDefinedName;

        public abstract string DocName();
        protected abstract bool TryGetUserInputtedName(out string result);
        protected abstract bool CheckCanNaming(string name);

        public BriroNoName(BaseEditObject baseEditObj)
        {
            mSelf = baseEditObj;
        }

        public string UserDefinedName()
        {
            return mUserDefinedName;
        }

        private void UserDefinedName(string value)
        {
            mUserDefinedName = value;
        }

        public bool IsUserDefined()
        {
            return !string.IsNullOrEmpty(UserDefinedName());
        }

        public string ToLocalizedModeString(bool useColumnChange)
        {
            if (useColumnChange)
            {
                if (!IsUserDefined())
                {
                    return ToColumnChangeString(DocName());
                }
                return ToColumnChangeString(UserDefinedName());
            }
            if (!IsUserDefined())
            {
                return ToOmissionString(DocName());
            }
            return ToOmissionString(UserDefinedName());
        }

        private static string ToOmissionString(string i)
        {
            if (string.IsNullOrEmpty(i) || i.Length <= 14)
            {
                return i;
            }
            var stringBuilder = new StringBuilder();
            int maxlength = 0;
            foreach (var item in i)
            {
                stringBuilder.Append(item);
                maxlength++;
                if (maxlength % 14 == 0 && maxlength < i.Length)
                {
                    stringBuilder.Append(Resources.StringResources.Message_EditObj_ColumnChange);
                }
            }
            return stringBuilder.ToString();
        }

        private static string ToColumnChangeString(string i)
        {
            if (string.IsNullOrEmpty(i))
            {
                return Resources.StringResources.Message_EditObj_None;
            }
            if (i.Length > 14)
            {
                return i.Substring(0, 5) + Resources.StringResources.UI_Ellipsis + i.Substring(i.Length - 5, 5);
            }
            return i;
        }

        public bool TrySetDocName()
        {
            if (TryGetUserInputtedName(out string resultName))
            {
                if (!mSelf.TopDoc().UndoRecordingIsActive)
                {
                    using (var editObjRecord = new UndoRecorder.Scope(Resources.StringResources.Message_EditObj_Add + mSelf.Name + Resources.StringResources.Name_BriroNo, mSelf.TopDoc()))
                    {
                        mSelf.TopDoc().AddCustomUndoEvent(Resources.StringResources.Message_EditObj_Add + mSelf.Name + Resources.StringResources.Name_BriroNo, new EventHandler<CustomUndoEventArgs>(UndoAction), UserDefinedName());
                    }
                }
                UserDefinedName(resultName);
                return !string.IsNullOrEmpty(resultName);
            }
            return false;
        }

        private void UndoAction(object sender, CustomUndoEventArgs e)
        {
            UserDefinedName(e.Tag?.ToString());
            EditObjManager.Mana().CurrentEditObject().NameHandler().RestoreBriroNoNameAndDescription();
            mSelf.TopDoc().ClearRedoRecords();
        }

        public void TentativeNameShow()
        {
            if (IsUserDefined() && UserDefinedName() != DocName() && CheckCanNaming(UserDefinedName()))
            {
                UserDefinedName(null);
            }
        }
    }

    internal class EditingStateDraw
    {
        private readonly BaseEditObject na;
        public EditingStateDraw(BaseEditObject baseEditObject)
        {
            na = baseEditObject;
        }

        public void RestoreAllBriroNoDisplay()
        {
            foreach (var keyValuePair in na.CurBlockInsts().BlockInstanceIds())
            {
                if (na.EditObjectDrawFlag().TryGetElementGuidToObject(keyValuePair.Key, out RhinoObject rhinoObject))
                {
                    na.EditObjectDrawFlag().SetDuplicatedObjectsState(keyValuePair.Value, rhinoObject);
                }
            }
        }

        public void UpdateObjStateDrawToFlagState(bool ManualOperation = true)
        {
            switch (na.EditingControlFlag().Value())
            {
                case EditingTypeFlag.Manual:
                    {
                        if (na is BriroNoObjectWrapper wrapper)
                        {
                            UpdateObjStateDrawToFlagStateAsManual(wrapper);
                            break;
                        }
                        UpdateObjStateDrawToFlagStateAsSelected();
                        break;
                    }

                case EditingTypeFlag.Normal:
                    UpdateObjStateDrawToFlagStateAsNormal();
                    break;
                case EditingTypeFlag.Selecteds:
                    UpdateObjStateDrawToFlagStateAsSelected();
                    break;
                case EditingTypeFlag.ContrastMove:
                    UpdateObjStateDrawToFlagStateAsContrasMove(true);
                    break;
                case EditingTypeFlag.ContrastVisible:
                    UpdateObjStateDrawToFlagStateAsContrasMove(false);
                    break;
            }
            if (ManualOperation)
            {
                na.TopDoc().Views.Redraw();
            }
        }

        private void UpdateObjStateDrawToFlagStateAsContrasMove(bool Alpha)
        {
            if (na is BriroNoObjectWrapper wrapper)
            {
                var primaryDocSpaceIndex = wrapper.PrimaryDocCurSpaceIndex().Value();
                foreach (var keyValuePair in na.CurBlockInsts().BlockInstanceIds())
                {
                    if (na.EditObjectDrawFlag().TryGetElementGuidToObject(keyValuePair.Key, out RhinoObject objPeeker))
                    {
                        if (objPeeker is DetailViewObject)
                        {
                            wrapper.EditObjectDrawFlag().ContrastModeModifyToFlagState(objPeeker);
                        }
                        else if (objPeeker is InstanceObject instObjPeeker && instObjPeeker.InstanceDefinition.Index == primaryDocSpaceIndex)
                        {
                            if (Alpha)
                            {
                                wrapper.EditObjectDrawFlag().ContrastModeModifyToFlagState(objPeeker);
                            }
                            else
                            {
                                wrapper.EditObjectDrawFlag().InvisibleByContrastMode(objPeeker);
                            }
                        }
                    }
                }
            }
        }

        private void UpdateObjStateDrawToFlagStateAsManual(BriroNoObjectWrapper briroNoObjectWrapper)
        {
            var primaryDocSpaceIndex = briroNoObjectWrapper.PrimaryDocCurSpaceIndex().Value();
            foreach (var keyValuePair in na.CurBlockInsts().BlockInstanceIds())
            {
                if (na.EditObjectDrawFlag().TryGetElementGuidToObject(keyValuePair.Key, out RhinoObject objPeeker))
                {
                    if (objPeeker is DetailViewObject)
                    {
                        briroNoObjectWrapper.EditObjectDrawFlag().ContrastModeModifyToFlagState(objPeeker);
                    }
                    else if (objPeeker is InstanceObject instObjPeeker && instObjPeeker.InstanceDefinition.Index == primaryDocSpaceIndex && keyValuePair.Value != EditObjectDrawState.CurBlockInstsNormal)
                    {
                        briroNoObjectWrapper.EditObjectDrawFlag().ContrastModeModifyToFlagState(objPeeker);
                    }
                    else
                    {
                        briroNoObjectWrapper.EditObjectDrawFlag().InvisibleByContrastMode(objPeeker);
                    }
                }
            }
        }

        private void UpdateObjStateDrawToFlagStateAsNormal()
        {
            foreach (var keyValuePair in na.CurBlockInsts().BlockInstanceIds())
            {
                if (na.EditObjectDrawFlag().TryGetElementGuidToObject(keyValuePair.Key, out RhinoObject objPeeker))
                {
                    if (keyValuePair.Value == EditObjectDrawState.CurBlockInstsNormal)
                    {
                        na.EditObjectDrawFlag().InvisibleByContrastMode(objPeeker);
                    }
                    else
                    {
                        na.EditObjectDrawFlag().ContrastModeModifyToFlagState(objPeeker);
                    }
                }
            }
        }

        private void UpdateObjStateDrawToFlagStateAsSelected()
        {
            foreach (var keyValuePair in na.CurBlockInsts().BlockInstanceIds())
            {
                if (na.EditObjectDrawFlag().TryGetElementGuidToObject(keyValuePair.Key, out RhinoObject objPeeker))
                {
                    if (objPeeker is DetailViewObject)
                    {
                        na.EditObjectDrawFlag().ContrastModeModifyToFlagState(objPeeker);
                    }
                    else
                    {
                        na.EditObjectDrawFlag().InvisibleByContrastMode(objPeeker);
                    }
                }
            }
        }
    }
}
