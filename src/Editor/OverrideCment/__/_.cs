using System;
using System.Linq;
using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;

namespace 뵊
{
    internal class 뵎
    {
        private readonly 뵝 palette;
        private ObjectTable Objects => palette.봁().Objects;

        public 뵎(뵝 okok)
        {
            palette = okok;
        }

        #region Delete
        public void 뵊(IEnumerable<RhinoObject> 객체리스트)
        {
            foreach (var item in 객체리스트)
            {
                if (item == null)
                    continue;

                var objRef = new ObjRef(item);
                Objects.Delete(objRef, true, true);
                objRef.Dispose();
            }
        }
        public void 뵊(IEnumerable<Guid> 객체리스트)
        {
            foreach (var item in 객체리스트)
            {
                var objRef = new ObjRef(item);
                Objects.Delete(objRef, true, true);
                objRef.Dispose();
            }
        }
        public void 뵊(Guid 객체)
        {
            var objRef = new ObjRef(객체);
            Objects.Delete(objRef, true, true);
            objRef.Dispose();
        }
        public void 뵊(RhinoObject 객체)
        {
            if (객체 == null)
                return;
            var objRef = new ObjRef(객체);
            Objects.Delete(objRef, true, true);
            objRef.Dispose();
        }
        #endregion

        #region Show/Hide/Lock
        public 뵑 봕(RhinoObject 객체)
        {
            if (객체.IsLocked)
                return 뵑.뵊;
            else if (객체.IsHidden)
                return 뵑.봚;
            else
                return 뵑.봕;
        }
        public void 뵊(뵑 모드, RhinoObject 객체)
        {
            if (모드 == 뵑.뵊)
                볽(객체);
            else if (모드 == 뵑.봚)
                봚(객체);
            else if (모드 == 뵑.봕)
                뵈(객체);
        }
        public void 뵊(뵑 모드, Guid 객체)
        {
            if (모드 == 뵑.뵊)
                뵆(객체);
            else if (모드 == 뵑.봚)
                봕(객체);
            else if (모드 == 뵑.봕)
                봚(객체);
        }

        public void 봚(RhinoObject 객체)
        {
            if (객체.IsHidden)
                return;

            var objRef = new ObjRef(객체);

            if (객체.IsLocked)
                Objects.Unlock(objRef, true);

            Objects.Hide(objRef, true);
            objRef.Dispose();
        }
        public void 봕(IEnumerable<Guid> 객체리스트)
        {
            foreach (var item in 객체리스트)
            {
                var objRef = new ObjRef(item);
                Objects.Unlock(objRef, true);
                Objects.Hide(objRef, true);
                objRef.Dispose();
            }
        }
        public void 봕(Guid 객체)
        {
            var objRef = new ObjRef(객체);
            Objects.Unlock(objRef, true);
            Objects.Hide(objRef, true);
            objRef.Dispose();
        }

        public bool 뵊(Guid GUID, out RhinoObject 객체)
        {
            객체 = Objects.FindId(GUID);
            return 객체 != null;
        }
        public bool 뵊(IEnumerable<Guid> GUIDs, out RhinoObject[] 객체리스트)
        {
            객체리스트 = GUIDs
                .Select(item => Find(item))
                .Where(item => item != null)
                .ToArray();
            return 객체리스트.Length != 0;
        }
        public void 뵆(RhinoObject 객체)
        {
            if (객체.IsNormal)
                return;

            var objRef = new ObjRef(객체);
            if (!객체.IsLocked)
                Objects.Show(objRef, true);
            objRef.Dispose();
        }
        public void 봪(RhinoObject 객체)
        {
            if (객체.IsNormal)
                return;

            var objRef = new ObjRef(객체);
            if (객체.IsLocked)
                Objects.Unlock(objRef, true);
            objRef.Dispose();
        }
        public void 뵈(RhinoObject 객체)
        {
            if (객체.IsNormal)
                return;

            var objRef = new ObjRef(객체);

            if (객체.IsLocked)
                Objects.Unlock(objRef, true);

            Objects.Show(objRef, true);
            objRef.Dispose();
        }
        public void 봚(Guid 객체)
        {
            var objRef = new ObjRef(객체);
            Objects.Unlock(objRef, true);
            Objects.Show(objRef, true);
            objRef.Dispose();
        }

        public void 볽(RhinoObject 객체)
        {
            if (객체.IsLocked)
                return;

            var objRef = new ObjRef(객체);

            if (객체.IsHidden)
                Objects.Show(objRef, true);

            Objects.Lock(objRef, true);

            objRef.Dispose();
        }
        public void 뵆(Guid 객체)
        {
            var objRef = new ObjRef(객체);
            Objects.Show(objRef, true);
            Objects.Lock(objRef, true);
            objRef.Dispose();
        }
        public void 봚(IEnumerable<Guid> 객체리스트)
        {
            foreach (var item in 객체리스트)
            {
                var objRef = new ObjRef(item);
                Objects.Lock(objRef, true);
                objRef.Dispose();
            }
        }
        private RhinoObject Find(Guid GUID) => Objects.FindId(GUID);
        #endregion

    }
}
