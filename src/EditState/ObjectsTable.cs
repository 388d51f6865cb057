using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.UI;
using System;
using System.Collections.Generic;

namespace 뵊
{
    internal class 봵 : 봂
    {
        private readonly 봟 owner;

        public 봵(봟 owner) : base(owner)
        {
            this.owner = owner;
        }

        protected override void 뵊(bool inPlace, RhinoObject[] objects, out bool recorded)
        {
            recorded = false;
            if (objects.Length == 0)
                return;

            if (inPlace)
            {
                var states = new List<봵.ObjectState>();
                foreach (var o in objects)
                {
                    볲 data;
                    if (볬.뵊(o, out data) && data.뵊() == o.Id)
                    {
                        states.Add(new 봵.ObjectState(o.Id, data, this.owner));
                        this.owner.봕().뵊(o, 볳.봪 | 볳.뵈 | 볳.볽, true, false);
                        this.owner.봕().봕(o, 볳.볪, true, true);
                    }
                }

                using (new 봺.ae(a.bl.뵔봚() + ((뵝)this.owner).볪() + a.bl.뵆봆(), this.owner.봁()))
                    this.owner.봁().AddCustomUndoEvent(a.bl.뵔봚() + ((뵝)this.owner).볪() + a.bl.뵆봆(), this.OnStatesUndone, states.ToArray());

                recorded = true;
            }
            else
            {
                var guids = new List<Guid>();
                foreach (var o in objects)
                {
                    var guid = this.owner.봁().Objects.Duplicate(o);
                    guids.Add(guid);
                }
                {
                    var undo = new 봵.DuplicateUndo(guids.ToArray());

                    using (new 봺.ae(a.bl.뵔봚() + ((뵝)this.owner).볪() + a.bl.뵆봆(), this.owner.봁()))
                        this.owner.봁().AddCustomUndoEvent(a.bl.뵔봚() + ((뵝)this.owner).볪() + a.bl.뵆봆(), undo.OnUndo, undo);
                }
            }
        }

        private void OnStatesUndone(object sender, CustomUndoEventArgs args)
        {
            var states = args.Tag as 봵.ObjectState[];
            if (states != null)
            {
                var index = 볶.봕();
                foreach (var state in states)
                    state.Restore(args.Document, index);

                args.Document.ClearRedoRecords();
            }
        }

        protected override HashSet<RhinoObject> 뵊(out HashSet<RhinoObject> flagged)
        {
            var candidates = new HashSet<RhinoObject>();
            flagged = new HashSet<RhinoObject>();

            foreach (var id in this.owner.봕().볺().Keys)
            {
                RhinoObject rhinoObject;
                if (this.owner.뵀().뵊(id, out rhinoObject) && !rhinoObject.IsDeleted)
                {
                    if (볬.뵊(rhinoObject, 볳.볨))
                        flagged.Add(rhinoObject);
                    else
                        candidates.Add(rhinoObject);
                }
            }

            return candidates;
        }

        struct ObjectState
        {
            private readonly Guid id;
            private readonly 볲 data;
            private readonly 봟 mode;

            public ObjectState(Guid id, 볲 data, 봟 mode)
            {
                this.id = id;
                this.data = data;
                this.mode = mode;
            }

            public void Restore(Rhino.RhinoDoc doc, int index)
            {
                var rhinoObject = doc.Objects.FindId(this.id);
                if (rhinoObject == null)
                    return;

                if (this.mode.봉() != index)
                {
                    볬.뵊(rhinoObject, index);

                    var next = index + 1;
                    if (next < this.data.봕().Length)
                    {
                        var objectHistory = this.data.봕()[next].뵊();
                        if (objectHistory.HasFlag(볳.볨))
                        {
                            this.mode.뵀().뵆(this.id);
                            return;
                        }
                        if (objectHistory.HasFlag(볳.뵣))
                        {
                            this.mode.뵀().봕(this.id);
                            return;
                        }
                    }
                    rhinoObject.Attributes.RemoveFromGroup(this.mode.뵣().뵊());
                    rhinoObject.CommitChanges();
                    this.mode.뵀().봚(this.id);
                    return;
                }
                this.mode.봕().뵊(rhinoObject, 볳.뵆 | 볳.볪, false, true);

                // State History
                var history = this.data.봕()[index].뵊();
                this.mode.봕().봕(rhinoObject, history, true, true);

                if (this.mode.봗().뵊() == 0)
                {
                    this.mode.뵀().뵆(this.id);
                }
                else
                {
                    this.mode.뵀().봕(this.id);
                }
            }
        }

        struct DuplicateUndo
        {
            private readonly Guid[] ids;

            public DuplicateUndo(Guid[] ids)
            {
                this.ids = ids;
            }

            public void OnUndo(object sender, CustomUndoEventArgs args)
            {
                // Undo
                var b = args.Tag is 봵.DuplicateUndo;
                if (b)
                {
                    var state = (봵.DuplicateUndo)args.Tag;
                    state.DeleteObjects(args.Document);
                }
            }

            private void DeleteObjects(Rhino.RhinoDoc doc)
            {
                foreach (var guid in this.ids)
                {
                    var objRef = new ObjRef(guid);
                    doc.Objects.Delete(objRef, true, true);
                    objRef.Dispose();
                }
            }
        }
    }
}
