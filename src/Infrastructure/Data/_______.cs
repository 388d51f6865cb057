using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace 뵊 {
  internal class 봠 {
    private readonly 뵝 session;
    public 봠(뵝 owner) {
      this.session = owner;
    }

    public void 뵊(볭 instance)
    {
      RhinoObject[] np = instance.뵔();
      var list = new List<Guid>();
      foreach(RhinoObject r in np) {
        RhinoObject obj = this.PlaceTransformed(r, instance.뵊());
        if(obj != null) {
          this.session.봕().봕(obj, 볳.봕, true, true);
        } else {
          list.Add(r.Id);
        }
      }
    }

    private RhinoObject PlaceTransformed(RhinoObject source, Transform xform)
    {
      if(source == null) {
        return null;
      }
      Guid id;
      if(source is InstanceObject nested) {
        InstanceDefinition instanceDefinition = nested.InstanceDefinition;
        id = this.session.봁().Objects.AddInstanceObject(instanceDefinition.Index, xform * nested.InstanceXform, nested.Attributes);
      } else {
        try {
          id = this.session.봁().Objects.Transform(source.Id, xform, false);
        } catch(Exception) {
          return null;
        }
      }
      RhinoObject r = this.session.봁().Objects.Find(id);
      if(r == null) {
        return null;
      }
      if(xform.Determinant < 0.0 && Math.Abs(xform.Determinant + 1.0) > 1e-06) {
        if(r is BrepObject brepObject && brepObject.BrepGeometry.IsSolid == false) {
          brepObject.BrepGeometry.Flip();
          ((RhinoObject) brepObject).CommitChanges();
        }
        if(r is MeshObject meshObject) {
          meshObject.MeshGeometry.Flip(true, true, true);
          ((RhinoObject) meshObject).CommitChanges();
        }
      }
      return r;
    }
  }
}
