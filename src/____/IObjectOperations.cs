using System;
using System.Collections.Generic;
using System.Linq;
using AlnoNor.Editor.EditInfo;
using Rhino;
using Rhino.DocObjects;

namespace AlnoNor.EditObjects
{
    internal class ObjectOperations
    {
        private readonly BaseEditObject mo;
        private ObjectOperations[] mp;
        private ObjectOperations[] mEditObjectOperationsList
        {
            get
            {
                if (mp == null)
                {
                    mp = m_EditObjOperators().ToArray();
                }
                return mp;
            }
        }

        private IEnumerable<ObjectOperations> m_EditObjOperators()
        {
            if (mo.Document != null)
            {
                foreach (var op in mo.Document.EditObjects().EditObjectOperations)
                {
                    yield return op;
                }
            }
        }

        public ObjectOperations(BaseEditObject baseEditObject)
        {
            mo = baseEditObject;
        }

        public virtual DuplicatedInfoContainer SetDuplicatedObjectStates(Guid duplicateId)
        {
            return SetDuplicatedObjectStates(duplicateId, EditObjectDuplicateState.DrawForeground, false);
        }

        public DuplicatedInfoContainer SetDuplicatedObjectStates(
          Guid duplicateId,
          EditObjectDuplicateState editObjState,
          bool applyToAll = false)
        {
            var editObjOperations = mEditObjectOperationsList;
            var editObjectContainers = new EditObjContainer[editObjOperations.Length];
            for (int index = 0; index < editObjOperations.Length; ++index)
            {
                var temporyState = applyToAll ? editObjState :
                    index == mo.Index ? editObjState : EditObjectDuplicateState.Normal;
                editObjectContainers[index] = editObjOperations[index].SetCurrentObjectStates(temporyState);
            }
            return new DuplicatedInfoContainer(duplicateId, editObjectContainers);
        }

        private DuplicatedInfoContainer SetDuplicatedObjectStates(
          Guid duplicateId,
          EditObjectDuplicateState editObjState,
          DuplicatedInfoContainer otherContainer)
        {
            var editObjOperations = mEditObjectOperationsList;
            var editObjectContainers = new EditObjContainer[editObjOperations.Length];
            for (int index = 0; index < editObjOperations.Length; ++index)
            {
                EditObjectDuplicateState temporyState;
                if (index == mo.Index)
                {
                    temporyState = editObjState;
                }
                else if (index < otherContainer.EditObjContainers.Length)
                {
                    temporyState = otherContainer.EditObjContainers[index].EditObjState;
                }
                else
                {
                    temporyState = EditObjectDuplicateState.Normal;
                }
                editObjectContainers[index] = editObjOperations[index].SetCurrentObjectStates(temporyState);
            }
            return new DuplicatedInfoContainer(duplicateId, editObjectContainers);
        }

        private EditObjContainer SetCurrentObjectStates(EditObjectDuplicateState editObjStateFlag)
        {
            return new EditObjContainer(editObjStateFlag, mo.EditSpaceId(), mo.IsThisVisible());
        }

        public bool IsInSameSpace(RhinoObject rhObj)
        {
            if (mo.CurrentSpace != rhObj.Attributes.Space)
            {
                return false;
            }
            if (rhObj.IsDuplicateObject(out BriroNoUserData userData))
            {
                var objDic = userData.DuplicatedObjInfo();
                if (!objDic.IsBlock(rhObj))
                {
                    return DuplicatedObjInfoUtil.IsInBlockInfo(mo.BlockInstances().BlockInstance(rhObj.Id), userData);
                }
                if (!objDic.IsSameDupObjectState(mo, out bool applyToAll))
                {
                    return DuplicatedObjInfoUtil.IsInBlockInfo(mo.BlockInstances().BlockInstance(rhObj.Id), userData);
                }
                if (objDic.EditObjectsStateContainCount(mo.Index))
                {
                    if (objDic.EditObjectState() == EditObjectDuplicateState.Unknown)
                    {
                        objDic.SetEditObjectsState(mo.Index, EditObjectDuplicateState.DrawForeground);
                    }
                    DuplicatedObjInfoUtil.SetBriroNoUserdata(objDic, userData);
                    return true;
                }
                else
                {
                    return false;
                }

            }
            else
            {
                BriroNoUserData newBriroNoUserData = BriroNoUserDataUtil.SetBriroNoUserdata(rhObj);
                return DuplicatedObjInfoUtil.IsInBlockInfo(mo.BlockInstances().BlockInstance(rhObj.Id), newBriroNoUserData);
            }
        }

        public OBJECT_SPACE_FLAG IsInSameSpace(
          RhinoObject rhObj,
          out EditObjectDuplicateState briroNoObjStateFlag,
          out DuplicatedInfoContainer duplicatedInfoDic)
        {
            briroNoObjStateFlag = EditObjectDuplicateState.Normal;
            BriroNoUserData userData;
            if (rhObj == null || !rhObj.IsDuplicateObject(out userData))
            {
                duplicatedInfoDic = default;
                return OBJECT_SPACE_FLAG.NOT_DUPLICATED;
            }
            if (mo.Index < 0)
            {
                duplicatedInfoDic = default;
                return OBJECT_SPACE_FLAG.UNKNOWN;
            }
            duplicatedInfoDic = userData.DuplicatedObjInfo();
            if (!duplicatedInfoDic.Is())
            {
                return OBJECT_SPACE_FLAG.NOT_YET_DUPLICATED;
            }
            if (!duplicatedInfoDic.IsBlock(rhObj))
            {
                return OBJECT_SPACE_FLAG.INVISIBLE;
            }
            if (mo.Index >= duplicatedInfoDic.EditObjContainers.Length)
            {
                return OBJECT_SPACE_FLAG.ETC;
            }
            var ss = duplicatedInfoDic.EditObjContainers[mo.Index];
            briroNoObjStateFlag = ss.EditObjState;
            if (mo.EditSpaceId() != ss.EditSpaceId)
            {
                return OBJECT_SPACE_FLAG.IN_OTHER_BRIRONO_SPACE;
            }
            return OBJECT_SPACE_FLAG.IN_SAME_SPACE;
        }

        public EditObjectDuplicateState GetCurrentEditObjectState(
          RhinoObject rhObj,
          EditObjectDuplicateState editObjStateFlag)
        {
            if (rhObj == null || mo.CurrentSpace != rhObj.Attributes.Space)
            {
                return EditObjectDuplicateState.Normal;
            }
            BriroNoUserData briroNoUserData = BriroNoUserDataUtil.GetBriroNoUserData(rhObj);
            var duplicatedObjInfo = briroNoUserData.DuplicatedObjInfo();
            if (!duplicatedObjInfo.IsBlock(rhObj))
            {
                duplicatedObjInfo = SetDuplicatedObjectStates(rhObj.Id, editObjStateFlag, false);
                DuplicatedObjInfoUtil.SetBriroNoUserdata(duplicatedObjInfo, briroNoUserData);
                return editObjStateFlag;
            }
            if (!duplicatedObjInfo.IsSameDupObjectState(mo, out bool applyToAll))
            {
                if (applyToAll)
                {
                    DuplicatedObjInfoUtil.SetBriroNoUserdata(SetDuplicatedObjectStates(rhObj.Id, editObjStateFlag, false), briroNoUserData);
                    return editObjStateFlag;
                }
                else
                {
                    DuplicatedObjInfoUtil.SetBriroNoUserdata(SetDuplicatedObjectStates(rhObj.Id, editObjStateFlag, duplicatedObjInfo), briroNoUserData);
                    return editObjStateFlag;
                }
            }
            if (!duplicatedObjInfo.TryStateApply(mo.Index, editObjStateFlag, out EditObjectDuplicateState state))
            {
                RhinoApp.WriteLine(Resources.StringResources.Message_EditObj_EditObjectState_Head + mo.Name + Resources.StringResources.Message_EditObj_EditObjectState_Miss);
            }
            DuplicatedObjInfoUtil.SetBriroNoUserdata(duplicatedObjInfo, briroNoUserData);
            return state;
        }

        public void SetDuplicatedObjectsState(
          RhinoObject rhObj,
          EditObjectDuplicateState editObjState)
        {
            BriroNoUserData userData;
            if (rhObj == null || !rhObj.IsDuplicateObject(out userData))
            {
                return;
            }

            var duplicatedObjInfo = userData.DuplicatedObjInfo();
            if (!duplicatedObjInfo.IsBlock(rhObj) || !duplicatedObjInfo.IsSameDupObjectState(mo, out _))
            {
                return;
            }

            duplicatedObjInfo.UpdateState(mo.Index, editObjState);
            DuplicatedObjInfoUtil.SetBriroNoUserdata(duplicatedObjInfo, userData);
        }

        public void RestoreDupObjectState(RhinoObject rhObj)
        {
            if (rhObj != null && rhObj.IsDuplicateObject(out BriroNoUserData userData))
            {
                if (mo.Index == 0)
                {
                    BriroNoUserDataUtil.SetBriroNoUserdata(rhObj.Attributes, userData);
                    return;
                }
                var duplicatedObjInfo = userData.DuplicatedObjInfo();
                duplicatedObjInfo.RemoveDupInfo(mo.Index);
                if (duplicatedObjInfo.CanRemoveBlockInfo())
                {
                    BriroNoUserDataUtil.SetBriroNoUserdata(rhObj.Attributes, userData);
                    return;
                }
                DuplicatedObjInfoUtil.SetBriroNoUserdata(duplicatedObjInfo, userData);
            }
        }

        public void RestoreDupObjectState(IEnumerable<RhinoObject> rhObjs)
        {
            foreach (var rhObj in rhObjs)
            {
                RestoreDupObjectState(rhObj);
            }
        }

        public void RestoreDupObjectState2(RhinoObject rhObj)
        {
            if (rhObj != null && rhObj.IsDuplicateObject(out BriroNoUserData userData))
            {
                var duplicatedObjInfo = userData.DuplicatedObjInfo();
                if (duplicatedObjInfo.EditObjectsStateContainCount(mo.Index))
                {
                    DuplicatedObjInfoUtil.SetBriroNoUserdata(duplicatedObjInfo, userData);
                }
            }
        }
    }
}
