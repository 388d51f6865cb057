using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
namespace 봕 {
  internal class 뵣 : 뵊.봂 {
    private readonly ai session;
    public 뵣(ai owner) : base(owner) {
      this.session = owner;
    }

    protected override void 뵊(Boolean keepOriginals, RhinoObject[] objects, out Boolean handled)
    {
      handled = false;
      if(objects.Length == 0) {
        return;
      }

      var duplicates = new List<Guid>();
      var originals = new List<Guid>();
      if(objects.Any(i => i.Attributes.GroupCount > 0)) {
        Rhino.UI.Dialogs.ShowMessage(global::뵊.볱.봎(), global::뵊.볱.봕봐());
      }

      foreach(RhinoObject o in objects) {
        Guid id = ((global::뵊.뵝) this.session).봁().Objects.Duplicate(o);
        duplicates.Add(id);
        if(this.session.뵀().뵊(id, out RhinoObject r)) {
          r.Attributes.RemoveFromAllGroups();
          r.CommitChanges();
          this.session.봕().봕(r, global::뵊.볳.봚 | global::뵊.볳.볪, false, true);

          if(keepOriginals) {
            originals.Add(o.Id);
            this.session.봕().봕(o, global::뵊.볳.뵈 | global::뵊.볳.뵔, true, true);
          }
        }
      }

      var record = new DuplicateRecord(duplicates, originals);
      using(new global::뵊.봺.ae(a.bl.뵔볽() + ((global::뵊.뵝) this.session).볪() + a.bl.뵆봆(), ((global::뵊.뵝) this.session).봁())) {
        ((global::뵊.뵝) this.session).봁().AddCustomUndoEvent(a.bl.뵔볽() + ((global::뵊.뵝) this.session).볪() + a.bl.뵆봆(), new EventHandler<CustomUndoEventArgs>(this.OnDuplicateUndo), record);
      }
    }

    private void OnDuplicateUndo(Object sender, CustomUndoEventArgs e)
    {
      Object tag = e.Tag;
      if(tag is DuplicateRecord) {
        var record = (DuplicateRecord) tag;
        if(this.session.뵀().뵊((IEnumerable<Guid>) record.Duplicates(), out RhinoObject[] duplicates)) {
          this.session.뵀().뵊((IEnumerable<RhinoObject>) duplicates);
          foreach(RhinoObject r in duplicates) {
            this.session.봕().뵊(r);
          }
        }

        if(this.session.뵀().뵊((IEnumerable<Guid>) record.Originals(), out RhinoObject[] originals)) {
          global::뵊.뵑 mode = (global::뵊.뵑) ((int) this.session.봗().뵊() == 0 ? 0 : 2);
          foreach(RhinoObject r in originals) {
            this.session.봕().뵊(r, global::뵊.볳.뵈 | global::뵊.볳.뵔, false, false);
            this.session.뵀().뵊(mode, r.Id);
          }
        }

        ((global::뵊.뵝) this.session).봁().ClearRedoRecords();
      }
    }

    protected override HashSet<RhinoObject> 뵊(out HashSet<RhinoObject> e)
    {
      HashSet<RhinoObject> editable = new HashSet<RhinoObject>();
      e = new HashSet<RhinoObject>();
      foreach(Guid id in this.session.봕().볺().Keys) {
        if(this.session.뵀().뵊(id, out RhinoObject obj) && !obj.IsDeleted) {
          if(this.session.뵣().뵊(obj) || obj.ObjectType == ObjectType.Light) {
            e.Add(obj);
          } else {
            editable.Add(obj);
          }
        }
      }
      return editable;
    }

    protected override Rhino.Input.Custom.GetObjectGeometryFilter 뵊()
    {
      return new Rhino.Input.Custom.GetObjectGeometryFilter(this.FilterEditable);
    }

    private Boolean FilterEditable(RhinoObject e, Rhino.Geometry.GeometryBase geometry, ComponentIndex componentIndex)
    {
      return this.session.뵣().뵊(e) == false && this.session.봕().볺().ContainsKey(e.Id);
    }

    private void OnRestoreUndo(Object sender, CustomUndoEventArgs e)
    {
      RestoreRecord[] records = e.Tag as RestoreRecord[];
      if(records != null && 0 != records.Length) {
        using(new global::뵊.볤.ag()) {
          global::뵊.봽.뵊<RestoreRecord>(records, i => i.Restore());
        }
      }
    }

    public void 봕()
    {
      foreach(Guid id in this.session.봕().뵊()) {
        if(this.session.뵀().뵊(id, out RhinoObject obj) && this.session.봕().볺().TryGetValue(id, out global::뵊.뵑 mode)) {
          this.session.뵀().뵊(mode, id);
        }
      }
    }

    #region 언두 추가
    public void 봚()
    {
      if(this.session.봕().뵊().Count == 0) {
        return;
      }
      var list = new List<RestoreRecord>();
      foreach(Guid id in this.session.봕().뵊()) {
        if(this.session.뵀().뵊(id, out RhinoObject parentObject)) {
          var childs = new RestoreRecord(parentObject);
          list.Add(childs);
          this.session.뵀().뵊(parentObject);
        }
      }
      if(list.Count > 0) {
        ((global::뵊.뵝) this.session).봁().AddCustomUndoEvent(a.bl.뵔본() + ((global::뵊.뵝) this.session).볪() + a.bl.뵆봆(), new EventHandler<CustomUndoEventArgs>(this.OnRestoreUndo), list.ToArray());
      }
    }
    #endregion

    private readonly struct DuplicateRecord
    {
      private readonly Guid[] duplicates;
      private readonly Guid[] originals;

      public Guid[] Duplicates() {
        return this.duplicates;
      }

      public Guid[] Originals() {
        return this.originals;
      }

      public DuplicateRecord(IEnumerable<Guid> duplicates, IEnumerable<Guid> originals)
      {
        this.duplicates = duplicates.ToArray();
        this.originals = originals.ToArray();
      }
    }

    private readonly struct RestoreRecord
    {
      private readonly RhinoDoc doc;
      private readonly RhinoObject target;
      private readonly 뵊.볲 state;

      public RestoreRecord(RhinoObject e)
      {
        this.doc = e.Document;
        this.target = e;
        if(global::뵊.볬.뵊(e, out global::뵊.볲 stored) && stored.뵊() == e.Id) {
          this.state = stored;
        } else {
          this.state = default(global::뵊.볲);
        }
      }

      public void Restore()
      {
        var num = global::뵊.볶.봕() + 1;
        if(this.state.봚()) {
          if(num < this.state.봕().Length) {
            this.doc.Objects.Undelete(this.target.RuntimeSerialNumber);
            RhinoObject rhinoObject = this.doc.Objects.FindId(this.target.Id);
            if(rhinoObject != null) {
              global::뵊.뵝 editSession = global::뵊.볶.뵊();
              if(editSession == null) {
                global::뵊.볬.뵊(rhinoObject);
              } else {
                editSession.뵊().봚(rhinoObject);
              }
              global::뵊.볳 flags = this.state.봕()[num].뵊();
              Boolean hasFlag = flags.HasFlag(global::뵊.볳.뵣);
              if(hasFlag && rhinoObject.IsHidden == false) {
                var objRef = new ObjRef(rhinoObject);
                this.doc.Objects.Unlock(objRef, true);
                this.doc.Objects.Hide(objRef, true);
                objRef.Dispose();
                return;
              }

              Boolean flag2 = flags.HasFlag(global::뵊.볳.볨);
              if(flag2 && rhinoObject.IsLocked == false) {
                var objRef = new ObjRef(rhinoObject);
                this.doc.Objects.Show(objRef, true);
                this.doc.Objects.Lock(objRef, true);
                objRef.Dispose();
                return;
              }

              Boolean flag3 = flags.HasFlag(global::뵊.볳.뵜);
              if(flag3 && rhinoObject.IsNormal == false) {
                var objRef = new ObjRef(rhinoObject);
                this.doc.Objects.Unlock(objRef, true);
                this.doc.Objects.Show(objRef, true);
                objRef.Dispose();
              }
            }
          }
        }
      }
    }
  }
}
