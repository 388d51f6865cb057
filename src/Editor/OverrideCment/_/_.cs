using System;
using System.Collections.Generic;
using Rhino.DocObjects;
using AlnoNor.Editor.EditInfo;

namespace 뵊
{
    internal static class UserDataAccess
    {
        #region 객체 변환
        public static BriroNoUserData GetOrCreateUserData(this RhinoObject 객체)
        {
            if (객체 is null)
                throw new Exception(Loc.뵐蜝);

            if (객체.TryGetUserData(out var data))
                return data;

            var 새로운데이터 = new BriroNoUserData()
            {
                Obj_ID = 객체.Id,
            };
            객체.Attributes.SetUserString(BriroNoUserData.UserStringKey, 객체.Id.ToString());
            객체.Attributes.UserData.Add(새로운데이터);
            return 새로운데이터;
        }
        public static BriroNoUserData CreateUserData(this RhinoObject 객체)
        {
            if (객체 is null)
                throw new Exception(Loc.볾蜝);

            var 새로운데이터 = new BriroNoUserData()
            {
                Obj_ID = 객체.Id,
            };
            객체.Attributes.SetUserString(BriroNoUserData.UserStringKey, 객체.Id.ToString());
            객체.Attributes.UserData.Add(새로운데이터);
            return 새로운데이터;
        }

        public static bool TryGetUserData(this RhinoObject 객체, out BriroNoUserData data)
        {
            var 저장된_데이터 = 객체.Attributes.UserData.Find(typeof(BriroNoUserData)) as BriroNoUserData;
            if (저장된_데이터 != null)
            {
                data = 저장된_데이터;
                return true;
            }

            data = null;
            return false;
        }

        public static void RemoveUserData(ObjectAttributes 애트리뷰트, BriroNoUserData 데이터)
        {
            if (애트리뷰트.UserData.Remove(데이터))
            {
                애트리뷰트.DeleteUserString(BriroNoUserData.UserStringKey);
                데이터.Dispose();
            }
        }
        #endregion
    }
}
