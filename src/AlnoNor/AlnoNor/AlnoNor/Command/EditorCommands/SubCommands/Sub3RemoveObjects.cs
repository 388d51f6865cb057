using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace 뵊
{
    internal class 뵅 : 봐
    {
        private readonly 봟 editor;
        public 뵅(봟 e) : base(e)
        {
            editor = e;
        }
        protected override void 뵊(RhinoObject[] e)
        {
            if (e.Length == 0)
            {
                return;
            }
            List<RemovedObject> undoItems = new List<RemovedObject>();
            foreach (RhinoObject i in e)
            {
                볳 state;
                볲 kind;
                editor.뵊().뵊(i, out state, out kind);
                if (state != 0)
                {
                    undoItems.Add(new RemovedObject(i.Id, state, editor));
                    editor.봕().뵊(i, 볳.봁, false, true);
                    editor.봕().봕(i, 볳.봪 | 볳.뵜, false, true);
                }
            }
            editor.봎().뵊(true);
            using (new 봺.ae(a.bl.뵔뵆() + ((뵝)editor).볪() + a.bl.뵆봆(), editor.봁()))
            {
                editor.봁().AddCustomUndoEvent(a.bl.뵔뵆() + ((뵝)editor).볪() + a.bl.뵆봆(), OnUndoRemove, undoItems.ToArray());
            }
        }
        protected override GetObjectGeometryFilter 뵊()
        {
            return IsRemovable;
        }
        private bool IsRemovable(RhinoObject e, GeometryBase geometry, ComponentIndex componentIndex)
        {
            볳 state;
            볲 kind;
            editor.뵊().뵊(e, out state, out kind);
            return state != 0;
        }
        private void OnUndoRemove(object e, CustomUndoEventArgs args)
        {
            RemovedObject[] removed = args.Tag as RemovedObject[];
            if (removed != null)
            {
                int level = 볶.봕();
                봽.뵊(removed, item => item.Restore(args.Document, level));
            }
        }
        private readonly struct RemovedObject
        {
            private readonly System.Guid id;
            private readonly 볳 state;
            private readonly 봟 owner;
            private readonly int groupIndex;
            public RemovedObject(System.Guid e, 볳 objectState, 봟 objectOwner)
            {
                id = e;
                state = objectState;
                owner = objectOwner;
                groupIndex = objectOwner.뵣().뵊();
            }
            public void Restore(RhinoDoc e, int level)
            {
                RhinoObject obj = e.Objects.FindId(id);
                if (obj == null || obj.IsDeleted)
                {
                    return;
                }
                if (level == owner.봉())
                {
                    owner.봕().뵊(obj, 
                        볳.봪 | 볳.뵈 | 볳.볽 | 볳.뵜, true, true);

                    owner.봕().봕(obj, state, true, true);
                    return;
                }
                if (!obj.IsInstanceDefinitionGeometry)
                {
                    obj.Attributes.AddToGroup(groupIndex);
                    볬.뵊(obj, level);
                    obj.CommitChanges();
                }
            }
        }
    }
}
