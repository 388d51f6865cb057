using System;
using System.Collections.Generic;
using Rhino.DocObjects;
using AlnoNor.Editor.EditInfo;

namespace AlnoNor
{
    internal static class UserDataAccess
    {
        #region 객체 변환
        public static BriroNoUserData GetOrCreateUserData(this RhinoObject obj)
        {
            if (obj is null)
                throw new Exception(Loc.NullObjectOnGetEditData);

            if (obj.TryGetUserData(out var data))
                return data;

            var newData = new BriroNoUserData()
            {
                ObjectId = obj.Id,
            };
            obj.Attributes.SetUserString(BriroNoUserData.UserStringKey, obj.Id.ToString());
            obj.Attributes.UserData.Add(newData);
            return newData;
        }
        public static BriroNoUserData CreateUserData(this RhinoObject obj)
        {
            if (obj is null)
                throw new Exception(Loc.NullObjectOnCreateEditData);

            var newData = new BriroNoUserData()
            {
                ObjectId = obj.Id,
            };
            obj.Attributes.SetUserString(BriroNoUserData.UserStringKey, obj.Id.ToString());
            obj.Attributes.UserData.Add(newData);
            return newData;
        }

        public static bool TryGetUserData(this RhinoObject obj, out BriroNoUserData data)
        {
            var storedData = obj.Attributes.UserData.Find(typeof(BriroNoUserData)) as BriroNoUserData;
            if (storedData != null)
            {
                data = storedData;
                return true;
            }

            data = null;
            return false;
        }

        public static void RemoveUserData(ObjectAttributes attributes, BriroNoUserData data)
        {
            if (attributes.UserData.Remove(data))
            {
                attributes.DeleteUserString(BriroNoUserData.UserStringKey);
                data.Dispose();
            }
        }
        #endregion
    }
}
