using System;
using System.Collections.Generic;
using System.Linq;
using AlnoNor.Editor.EditInfo;
using Rhino;
using Rhino.DocObjects;

namespace 뵊
{
    internal class 봹
    {
        private readonly 뵝 mo;
        private 봹[] mp;
        private 봹[] mEditObjectOperationsList
        {
            get
            {
                if (mp == null)
                {
                    mp = m_EditObjOperators().Reverse().ToArray();
                }
                return mp;
            }
        }

        private IEnumerable<봹> m_EditObjOperators()
        {
            for (var op = mo; op != null; op = op.볦())
            {
                yield return op.뵊();
            }
        }

        public 봹(뵝 baseEditObject)
        {
            mo = baseEditObject;
        }

        public virtual 볲 뵊(Guid duplicateId)
        {
            return 뵊(duplicateId, 볳.봚, false);
        }

        protected 볲 뵊(
          Guid duplicateId,
          볳 editObjState,
          bool applyToAll = false)
        {
            var editObjOperations = mEditObjectOperationsList;
            var editObjectContainers = new 볰[editObjOperations.Length];
            for (int index = 0; index < editObjOperations.Length; ++index)
            {
                var temporyState = applyToAll ? editObjState :
                    index == mo.봉() ? editObjState : 볳.뵊;
                editObjectContainers[index] = editObjOperations[index].SetCurrentObjectStates(temporyState);
            }
            return new 볲(duplicateId, editObjectContainers);
        }

        private 볲 뵊(
          Guid duplicateId,
          볳 editObjState,
          볲 otherContainer)
        {
            var editObjOperations = mEditObjectOperationsList;
            var editObjectContainers = new 볰[editObjOperations.Length];
            for (int index = 0; index < editObjOperations.Length; ++index)
            {
                볳 temporyState;
                if (index == mo.봉())
                {
                    temporyState = editObjState;
                }
                else if (index < otherContainer.봕().Length)
                {
                    temporyState = otherContainer.봕()[index].뵊();
                }
                else
                {
                    temporyState = 볳.뵊;
                }
                editObjectContainers[index] = editObjOperations[index].SetCurrentObjectStates(temporyState);
            }
            return new 볲(duplicateId, editObjectContainers);
        }

        private 볰 SetCurrentObjectStates(볳 editObjStateFlag)
        {
            return new 볰(editObjStateFlag, mo.뵣(), mo.볨());
        }

        public bool 뵊(RhinoObject rhObj)
        {
            if (mo.볧() != rhObj.Attributes.Space)
            {
                return false;
            }
            if (볬.뵊(rhObj, out 볲 objDic))
            {
                if (objDic.뵊() != rhObj.Id || !objDic.MatchesPalette(mo, out _))
                {
                    return IsInBlockInfo(rhObj);
                }
                return true;
            }
            else
            {
                return IsInBlockInfo(rhObj);
            }
        }

        private bool IsInBlockInfo(RhinoObject rhObj)
        {
            return 뵊(rhObj.Id).WriteTo(rhObj.GetOrCreateUserData());
        }

        public 봫 뵊(
          RhinoObject rhObj,
          out 볳 briroNoObjStateFlag,
          out 볲 duplicatedInfoDic)
        {
            briroNoObjStateFlag = 볳.뵊;
            BriroNoUserData userData;
            if (rhObj == null || !rhObj.TryGetUserData(out userData))
            {
                duplicatedInfoDic = default;
                return 봫.뵊;
            }
            if (mo.봉() < 0)
            {
                duplicatedInfoDic = default;
                return 봫.봕;
            }
            duplicatedInfoDic = userData.ToEditRecord();
            if (!duplicatedInfoDic.봚())
            {
                return 봫.봚;
            }
            if (duplicatedInfoDic.뵊() != rhObj.Id)
            {
                return 봫.뵆;
            }
            if (mo.봉() >= duplicatedInfoDic.봕().Length)
            {
                return 봫.봪;
            }
            var ss = duplicatedInfoDic.봕()[mo.봉()];
            briroNoObjStateFlag = ss.뵊();
            if (mo.뵣() != ss.봕())
            {
                return 봫.뵈;
            }
            return 봫.볽;
        }

        public 볳 뵊(
          RhinoObject rhObj,
          볳 editObjStateFlag)
        {
            if (rhObj == null || mo.볧() != rhObj.Attributes.Space)
            {
                return 볳.뵊;
            }
            BriroNoUserData briroNoUserData = rhObj.GetOrCreateUserData();
            var duplicatedObjInfo = briroNoUserData.ToEditRecord();
            if (!duplicatedObjInfo.봚() || duplicatedObjInfo.뵊() != rhObj.Id)
            {
                duplicatedObjInfo = 뵊(rhObj.Id, editObjStateFlag, false);
                duplicatedObjInfo.WriteTo(briroNoUserData);
                return editObjStateFlag;
            }
            if (!duplicatedObjInfo.MatchesPalette(mo, out _))
            {
                duplicatedObjInfo = 뵊(rhObj.Id, editObjStateFlag, duplicatedObjInfo);
                duplicatedObjInfo.WriteTo(briroNoUserData);
                return editObjStateFlag;
            }
            if (!duplicatedObjInfo.AddMask(mo.봉(), editObjStateFlag, out 볳 state))
            {
                RhinoApp.WriteLine(AlnoNor.Resources.StringResources.Message_EditObj_EditObjectState_Head + mo.볪() + AlnoNor.Resources.StringResources.Message_EditObj_EditObjectState_Miss);
            }
            duplicatedObjInfo.WriteTo(briroNoUserData);
            return state;
        }

        public void 봕(
          RhinoObject rhObj,
          볳 editObjState)
        {
            BriroNoUserData userData;
            if (rhObj == null || !rhObj.TryGetUserData(out userData))
            {
                return;
            }

            var duplicatedObjInfo = userData.ToEditRecord();
            if (!duplicatedObjInfo.봚() || duplicatedObjInfo.뵊() != rhObj.Id || !duplicatedObjInfo.MatchesPalette(mo, out _))
            {
                return;
            }

            duplicatedObjInfo.RemoveMask(mo.봉(), editObjState);
            duplicatedObjInfo.WriteTo(userData);
        }

        public void 봕(RhinoObject rhObj)
        {
            if (rhObj != null && rhObj.TryGetUserData(out BriroNoUserData userData))
            {
                var duplicatedObjInfo = userData.ToEditRecord();
                if (mo.봉() > 0 && !duplicatedObjInfo.KeepBelow(mo.봉()))
                {
                    return;
                }
                if (mo.봉() == 0 || duplicatedObjInfo.AllMasksEmpty())
                {
                    UserDataAccess.RemoveUserData(rhObj.Attributes, userData);
                    return;
                }
                duplicatedObjInfo.WriteTo(userData);
            }
        }

        public void 뵊(IEnumerable<RhinoObject> rhObjs)
        {
            foreach (var rhObj in rhObjs)
            {
                봕(rhObj);
            }
        }

        public void 봚(RhinoObject rhObj)
        {
            if (rhObj != null && rhObj.TryGetUserData(out BriroNoUserData userData))
            {
                var duplicatedObjInfo = userData.ToEditRecord();
                if (duplicatedObjInfo.KeepUpTo(mo.봉()))
                {
                    duplicatedObjInfo.WriteTo(userData);
                }
            }
        }
    }
}
