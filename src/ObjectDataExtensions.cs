using System;
using System.Collections.Generic;
using AlnoNor.Editor.EditInfo;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.UI;

namespace AlnoNor
{
    internal static class ObjectDataExtensions
    {
        #region 객체관련
        /// <summary>깊이를 조정합니다. 음수인 경우 데이터를 삭제합니다.</summary>
        public static void SetDepth(this RhinoObject obj, int depth)
        {
            if (obj is null || !obj.TryGetUserData(out var data))
                return;

            if (depth < 0)
            {
                UserDataAccess.RemoveUserData(obj.Attributes, data);
                return;
            }

            var record = data.ToEditRecord();
            if (record.KeepUpTo(depth))
            {
                record.WriteTo(data);
            }
        }

        /// <summary>모든 데이터가 제거됩니다.</summary>
        public static void ClearEditData(this RhinoObject obj)
        {
            if (obj is null || !obj.TryGetUserData(out var data))
                return;

            UserDataAccess.RemoveUserData(obj.Attributes, data);
        }

        /// <summary>모든 데이터가 제거됩니다.</summary>
        public static void ClearEditData(IEnumerable<RhinoObject> objects)
        {
            foreach (var obj in objects)
            {
                if (!obj.TryGetUserData(out BriroNoUserData data))
                    continue;

                UserDataAccess.RemoveUserData(obj.Attributes, data);
            }
        }

        /// <summary>해당 범위가 객체의 데이터와 일치하는지 확인합니다.</summary>
        public static bool HasEditFlag(this RhinoObject obj, EditFlags flag)
        {
            if (obj is null || flag == EditFlags.None)
                return false;

            if (!obj.TryGetUserData(out var info))
                return false;

            foreach (var mask in info.Masks)
            {
                if (((EditFlags)mask).HasFlag(flag))
                    return true;
            }

            return false;
        }
        public static bool TryGetEditRecord(this RhinoObject obj, out EditRecord data)
        {
            if (!obj.TryGetUserData(out var info))
            {
                data = default(EditRecord);
                return false;
            }
            data = info.ToEditRecord();
            return data.IsValid();
        }

        public static void RemoveEditData(this ObjectAttributes attributes)
        {
            var found = attributes.UserData.Find(typeof(BriroNoUserData));
            if (found is BriroNoUserData udata)
            {
                UserDataAccess.RemoveUserData(attributes, udata);
            }
        }
        #endregion
    }

    internal class ObjectEventWatcher
    {
        private static ObjectEventWatcher _instance;
        public static ObjectEventWatcher Instance() => _instance ??= new ObjectEventWatcher();
        private bool enabled;
        private bool ignoring;

        private ObjectEventWatcher() { }

        public bool IsEnabled() => enabled;
        public void SetEnabled(bool value)
        {
            if (value)
            {
                if (enabled == value)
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
            enabled = value;
        }

        #region RhinObject Events
        private void OnLightTableEvent(object sender, LightTableEventArgs args)
        {
            var session = StateStack.Current();
            var obj = args.NewState;

            if (ignoring || obj is null || session is null || obj.Attributes.Space != session.GetSpace())
                return;

            if (session.GetKind() != EditKind.Group)
                Rhino.RhinoApp.Idle += OnIdleWarnMode;

            if (args.EventType == LightTableEventType.Added)
            {
                if (session.GetObjectOperations().EnsureRecord(obj))
                    session.GetStateTracker().AddEditable(obj.Id);
            }
            else
            {
                var flags = session.GetObjectOperations().AddMask(obj, EditFlags.Modified);
                if (flags.HasFlag(EditFlags.Outside))
                {
                    Rhino.RhinoApp.Idle += OnIdleWarnProtected;
                }
                else if (flags != EditFlags.None)
                {
                    session.GetStateTracker().AddEditable(obj.Id);
                }
            }
        }
        private void OnReplaceObject(object sender, RhinoReplaceObjectEventArgs args)
        {
            var session = StateStack.Current();
            if (ignoring || session is null || args.Document.RuntimeSerialNumber != session.GetDocument().RuntimeSerialNumber ||
                args.NewRhinoObject.Attributes.Space != session.GetSpace())
                return;

            var flags = session.GetObjectOperations().AddMask(args.NewRhinoObject, EditFlags.Modified);
            if (flags.HasFlag(EditFlags.Outside))
            {
                Rhino.RhinoApp.Idle += OnIdleWarnProtected;
            }
            else if (flags != EditFlags.None)
            {
                session.GetStateTracker().AddEditable(args.ObjectId);
            }
        }
        private void OnAddObject(object sender, RhinoObjectEventArgs args)
        {
            var session = StateStack.Current();
            if (ignoring || session is null || args.TheObject.Document.RuntimeSerialNumber != session.GetDocument().RuntimeSerialNumber ||
                args.TheObject.Attributes.Space != session.GetSpace())
                return;

            if (session.GetObjectOperations().EnsureRecord(args.TheObject))
            {
                session.GetStateTracker().AddEditable(args.ObjectId);
            }
        }
        private void OnUndeleteObject(object sender, RhinoObjectEventArgs args)
        {
            var session = StateStack.Current();
            if (ignoring || session is null || args.TheObject.Document.RuntimeSerialNumber != session.GetDocument().RuntimeSerialNumber ||
                args.TheObject.Attributes.Space != session.GetSpace())
                return;

            var flags = session.GetObjectOperations().AddMask(args.TheObject, EditFlags.Modified);
            if (flags.HasFlag(EditFlags.Outside))
            {
                Rhino.RhinoApp.Idle += OnIdleWarnProtected;
            }
            else if (flags != EditFlags.None)
            {
                session.GetStateTracker().AddEditable(args.ObjectId);
            }
        }
        private void OnDeleteObject(object sender, RhinoObjectEventArgs args)
        {
            var session = StateStack.Current();
            if (ignoring || session is null || args.TheObject.Document.RuntimeSerialNumber != session.GetDocument().RuntimeSerialNumber || 
                args.TheObject.Attributes.Space != session.GetSpace())
                return;

            var flags = session.GetObjectOperations().AddMask(args.TheObject, EditFlags.Modified);
            if (flags.HasFlag(EditFlags.Outside))
            {
                Rhino.RhinoApp.Idle += OnIdleWarnProtected;
            }
        }
        #endregion

        #region 의식의 흐름
        private void OnIdleWarnProtected(object sender, EventArgs args)
        {
            Rhino.RhinoApp.Idle -= OnIdleWarnProtected;
            Dialogs.ShowMessage(Messages.OutsideObjectsProtected(), Messages.DialogTitleNotice());
        }

        private void OnModifyAttributes(object sender, RhinoModifyObjectAttributesEventArgs args)
        {
            if (!ignoring && StateStack.HasAny())
            {
                if (args.NewAttributes.Mode != ObjectMode.Hidden && ObjectDataExtensions.HasEditFlag(args.RhinoObject, EditFlags.Hidden))
                {
                    args.RhinoObject.CommitChanges();
                    args.Document.Objects.Hide(args.RhinoObject, true);
                    return;
                }

                if (args.NewAttributes.Mode != ObjectMode.Locked && ObjectDataExtensions.HasEditFlag(args.RhinoObject, EditFlags.Locked))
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
            Dialogs.ShowMessage(Messages.LightsNotSavedInBlock(), Messages.DialogTitleNotice());
        }
        #endregion

        #region Recount Helper
        public class IgnoreScope : IDisposable
        {
            public IgnoreScope()
            {
                ObjectEventWatcher.Instance().ignoring = true;
            }
            public void Dispose()
            {
                ObjectEventWatcher.Instance().ignoring = false;
            }
        }
        #endregion
    }
}
