using System;
using System.Collections.Generic;
using AlnoNor.Editor.EditInfo;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.UI;

namespace 뵊
{
    internal static class 볬
    {
        #region 객체관련
        /// <summary>깊이를 조정합니다. 음수인 경우 데이터를 삭제합니다.</summary>
        public static void 뵊(this RhinoObject 객체, int 깊이)
        {
            if (객체 is null || !객체.TryGetUserData(out var data))
                return;

            if (깊이 < 0)
            {
                UserDataAccess.RemoveUserData(객체.Attributes, data);
                return;
            }

            var data2 = data.ToEditRecord();
            if (data2.KeepUpTo(깊이))
            {
                data2.WriteTo(data);
            }
        }

        /// <summary>모든 데이터가 제거됩니다.</summary>
        public static void 뵊(this RhinoObject 객체)
        {
            if (객체 is null || !객체.TryGetUserData(out var data))
                return;

            UserDataAccess.RemoveUserData(객체.Attributes, data);
        }

        /// <summary>모든 데이터가 제거됩니다.</summary>
        public static void 뵊(IEnumerable<RhinoObject> 객체들)
        {
            foreach (var 객체 in 객체들)
            {
                if (!객체.TryGetUserData(out BriroNoUserData data))
                    continue;

                UserDataAccess.RemoveUserData(객체.Attributes, data);
            }
        }

        /// <summary>해당 범위가 객체의 데이터와 일치하는지 확인합니다.</summary>
        public static bool 뵊(this RhinoObject 객체, 볳 확인할_범위)
        {
            if (객체 is null || 확인할_범위 == 볳.뵊)
                return false;

            if (!객체.TryGetUserData(out var info))
                return false;

            foreach (var 검사하는_정보 in info.Ints_Info)
            {
                if (((볳)검사하는_정보).HasFlag(확인할_범위))
                    return true;
            }

            return false;
        }
        public static bool 뵊(this RhinoObject 객체, out 볲 data)
        {
            if (!객체.TryGetUserData(out var info))
            {
                data = default(볲);
                return false;
            }
            data = info.ToEditRecord();
            return data.봚();
        }

        public static void RemoveEditData(this ObjectAttributes 애트리뷰트)
        {
            var cus2 = 애트리뷰트.UserData.Find(typeof(BriroNoUserData));
            if (cus2 is BriroNoUserData udata)
            {
                UserDataAccess.RemoveUserData(애트리뷰트, udata);
            }
        }
        #endregion
    }

    internal class 볤
    {
        private static 볤 _i;
        public static 볤 뵊() => _i ??= new 볤();
        private bool used;
        private bool ignorecount;

        private 볤() { }

        public bool IsEnabled() => used;
        public void 뵊(bool value)
        {
            if (value)
            {
                if (used == value)
                    return;

                RhinoDoc.AddRhinoObject += OnAddObject;
                RhinoDoc.UndeleteRhinoObject += OnUndeleteObject;
                RhinoDoc.DeleteRhinoObject += OnDeleteObject;
                RhinoDoc.ModifyObjectAttributes += OnModifyAttributes;
                RhinoDoc.ReplaceRhinoObject += OnReplaceObject;
                RhinoDoc.LightTableEvent += OnLightTableEvent;
            }
            else
            {
                RhinoDoc.AddRhinoObject -= OnAddObject;
                RhinoDoc.UndeleteRhinoObject -= OnUndeleteObject;
                RhinoDoc.DeleteRhinoObject -= OnDeleteObject;
                RhinoDoc.ModifyObjectAttributes -= OnModifyAttributes;
                RhinoDoc.ReplaceRhinoObject -= OnReplaceObject;
                RhinoDoc.LightTableEvent -= OnLightTableEvent;
            }
            used = value;
        }

        #region RhinObject Events
        private void OnLightTableEvent(object sender, LightTableEventArgs args)
        {
            var pallette = 볶.뵊();
            var ob = args.NewState;

            if (ignorecount || ob is null || pallette is null || ob.Attributes.Space != pallette.볧())
                return;

            if (pallette.볨() != 봒.봚)
                Rhino.RhinoApp.Idle += OnIdleWarnMode;

            if (args.EventType == LightTableEventType.Added)
            {
                if (pallette.뵊().뵊(ob))
                    pallette.봕().뵊(ob.Id);
            }
            else
            {
                var zz = pallette.뵊().뵊(ob, 볳.뵆);
                if (zz.HasFlag(볳.봪))
                {
                    Rhino.RhinoApp.Idle += OnIdleWarnProtected;
                }
                else if (zz != 볳.뵊)
                {
                    pallette.봕().뵊(ob.Id);
                }
            }
        }
        private void OnReplaceObject(object sender, RhinoReplaceObjectEventArgs args)
        {
            var pallette = 볶.뵊();
            if (ignorecount || pallette is null || args.Document.RuntimeSerialNumber != pallette.봁().RuntimeSerialNumber ||
                args.NewRhinoObject.Attributes.Space != pallette.볧())
                return;

            var zz = pallette.뵊().뵊(args.NewRhinoObject, 볳.뵆);
            if (zz.HasFlag(볳.봪))
            {
                Rhino.RhinoApp.Idle += OnIdleWarnProtected;
            }
            else if (zz != 볳.뵊)
            {
                pallette.봕().뵊(args.ObjectId);
            }
        }
        private void OnAddObject(object sender, RhinoObjectEventArgs args)
        {
            var pallette = 볶.뵊();
            if (ignorecount || pallette is null || args.TheObject.Document.RuntimeSerialNumber != pallette.봁().RuntimeSerialNumber ||
                args.TheObject.Attributes.Space != pallette.볧())
                return;

            if (pallette.뵊().뵊(args.TheObject))
            {
                pallette.봕().뵊(args.ObjectId);
            }
        }
        private void OnUndeleteObject(object sender, RhinoObjectEventArgs args)
        {
            var pallette = 볶.뵊();
            if (ignorecount || pallette is null || args.TheObject.Document.RuntimeSerialNumber != pallette.봁().RuntimeSerialNumber ||
                args.TheObject.Attributes.Space != pallette.볧())
                return;

            var zz = pallette.뵊().뵊(args.TheObject, 볳.뵆);
            if (zz.HasFlag(볳.봪))
            {
                Rhino.RhinoApp.Idle += OnIdleWarnProtected;
            }
            else if (zz != 볳.뵊)
            {
                pallette.봕().뵊(args.ObjectId);
            }
        }
        private void OnDeleteObject(object sender, RhinoObjectEventArgs args)
        {
            var pallette = 볶.뵊();
            if (ignorecount || pallette is null || args.TheObject.Document.RuntimeSerialNumber != pallette.봁().RuntimeSerialNumber || 
                args.TheObject.Attributes.Space != pallette.볧())
                return;

            var zz = pallette.뵊().뵊(args.TheObject, 볳.뵆);
            if (zz.HasFlag(볳.봪))
            {
                Rhino.RhinoApp.Idle += OnIdleWarnProtected;
            }
        }
        #endregion

        #region 의식의 흐름
        private void OnIdleWarnProtected(object sender, EventArgs args)
        {
            Rhino.RhinoApp.Idle -= OnIdleWarnProtected;
            Dialogs.ShowMessage(볱.봘(), 볱.봕봐());
        }

        private void OnModifyAttributes(object sender, RhinoModifyObjectAttributesEventArgs args)
        {
            if (!ignorecount && 볶.뵆())
            {
                if (args.NewAttributes.Mode != ObjectMode.Hidden && 볬.뵊(args.RhinoObject, 볳.뵈))
                {
                    args.RhinoObject.CommitChanges();
                    args.Document.Objects.Hide(args.RhinoObject, true);
                    return;
                }

                if (args.NewAttributes.Mode != ObjectMode.Locked && 볬.뵊(args.RhinoObject, 볳.볽))
                {
                    args.RhinoObject.CommitChanges();
                    args.Document.Objects.Lock(args.RhinoObject, true);
                    return;
                }
            }
        }
        internal static void OnIdleWarnMode(object sender, EventArgs e)
        {
            Rhino.RhinoApp.Idle -= OnIdleWarnMode;
            Dialogs.ShowMessage(볱.봉(), 볱.봕봐());
        }
        #endregion

        #region Recount Helper
        public class ag : IDisposable
        {
            public ag()
            {
                볤.뵊().ignorecount = true;
            }
            public void Dispose()
            {
                볤.뵊().ignorecount = false;
            }
        }
        #endregion
    }
}
