using System;
using System.Linq;
using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;

namespace AlnoNor
{
    internal class ObjectModeController
    {
        private readonly EditSession _session;
        private ObjectTable Objects => _session.GetDocument().Objects;

        public ObjectModeController(EditSession session)
        {
            _session = session;
        }

        #region Delete
        public void Delete(IEnumerable<RhinoObject> objects)
        {
            foreach (var item in objects)
            {
                if (item == null)
                    continue;

                var objRef = new ObjRef(item);
                Objects.Delete(objRef, true, true);
                objRef.Dispose();
            }
        }
        public void Delete(IEnumerable<Guid> ids)
        {
            foreach (var item in ids)
            {
                var objRef = new ObjRef(item);
                Objects.Delete(objRef, true, true);
                objRef.Dispose();
            }
        }
        public void Delete(Guid id)
        {
            var objRef = new ObjRef(id);
            Objects.Delete(objRef, true, true);
            objRef.Dispose();
        }
        public void Delete(RhinoObject obj)
        {
            if (obj == null)
                return;
            var objRef = new ObjRef(obj);
            Objects.Delete(objRef, true, true);
            objRef.Dispose();
        }
        #endregion

        #region Show/Hide/Lock
        public ObjectVisibility GetVisibility(RhinoObject obj)
        {
            if (obj.IsLocked)
                return ObjectVisibility.Locked;
            else if (obj.IsHidden)
                return ObjectVisibility.Hidden;
            else
                return ObjectVisibility.Normal;
        }
        public void SetVisibility(ObjectVisibility visibility, RhinoObject obj)
        {
            if (visibility == ObjectVisibility.Locked)
                Lock(obj);
            else if (visibility == ObjectVisibility.Hidden)
                Hide(obj);
            else if (visibility == ObjectVisibility.Normal)
                Show(obj);
        }
        public void SetVisibility(ObjectVisibility visibility, Guid id)
        {
            if (visibility == ObjectVisibility.Locked)
                Lock(id);
            else if (visibility == ObjectVisibility.Hidden)
                Hide(id);
            else if (visibility == ObjectVisibility.Normal)
                Show(id);
        }

        public void Hide(RhinoObject obj)
        {
            if (obj.IsHidden)
                return;

            var objRef = new ObjRef(obj);

            if (obj.IsLocked)
                Objects.Unlock(objRef, true);

            Objects.Hide(objRef, true);
            objRef.Dispose();
        }
        public void Hide(IEnumerable<Guid> ids)
        {
            foreach (var item in ids)
            {
                var objRef = new ObjRef(item);
                Objects.Unlock(objRef, true);
                Objects.Hide(objRef, true);
                objRef.Dispose();
            }
        }
        public void Hide(Guid id)
        {
            var objRef = new ObjRef(id);
            Objects.Unlock(objRef, true);
            Objects.Hide(objRef, true);
            objRef.Dispose();
        }

        public bool TryFind(Guid id, out RhinoObject obj)
        {
            obj = Objects.FindId(id);
            return obj != null;
        }
        public bool TryFind(IEnumerable<Guid> ids, out RhinoObject[] objects)
        {
            objects = ids
                .Select(item => Find(item))
                .Where(item => item != null)
                .ToArray();
            return objects.Length != 0;
        }
        public void Unhide(RhinoObject obj)
        {
            if (obj.IsNormal)
                return;

            var objRef = new ObjRef(obj);
            if (!obj.IsLocked)
                Objects.Show(objRef, true);
            objRef.Dispose();
        }
        public void Unlock(RhinoObject obj)
        {
            if (obj.IsNormal)
                return;

            var objRef = new ObjRef(obj);
            if (obj.IsLocked)
                Objects.Unlock(objRef, true);
            objRef.Dispose();
        }
        public void Show(RhinoObject obj)
        {
            if (obj.IsNormal)
                return;

            var objRef = new ObjRef(obj);

            if (obj.IsLocked)
                Objects.Unlock(objRef, true);

            Objects.Show(objRef, true);
            objRef.Dispose();
        }
        public void Show(Guid id)
        {
            var objRef = new ObjRef(id);
            Objects.Unlock(objRef, true);
            Objects.Show(objRef, true);
            objRef.Dispose();
        }

        public void Lock(RhinoObject obj)
        {
            if (obj.IsLocked)
                return;

            var objRef = new ObjRef(obj);

            if (obj.IsHidden)
                Objects.Show(objRef, true);

            Objects.Lock(objRef, true);

            objRef.Dispose();
        }
        public void Lock(Guid id)
        {
            var objRef = new ObjRef(id);
            Objects.Show(objRef, true);
            Objects.Lock(objRef, true);
            objRef.Dispose();
        }
        public void Lock(IEnumerable<Guid> ids)
        {
            foreach (var item in ids)
            {
                var objRef = new ObjRef(item);
                Objects.Lock(objRef, true);
                objRef.Dispose();
            }
        }
        private RhinoObject Find(Guid id) => Objects.FindId(id);
        #endregion

    }
}
