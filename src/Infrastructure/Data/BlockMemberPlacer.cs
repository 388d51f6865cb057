/*
 * Copies a block's definition objects into the document at the instance's placement so they can be
 * edited there, tracking each copy as a BlockMember. Nested instances are re-added with the
 * combined transform, and other objects are copied through Objects.Transform without deleting the
 * source.
 */
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlnoNor {
  internal class BlockMemberPlacer {
    private readonly EditSession session;
    public BlockMemberPlacer(EditSession owner) {
      this.session = owner;
    }

    /// <summary>
    /// Objects that cannot be placed go to failedIds and get no tracked state.
    /// </summary>
    public void PlaceMembers(EditedBlock block)
    {
      var failedIds = new List<Guid>();
      foreach(RhinoObject r in block.GetDefinitionObjects()) {
        RhinoObject obj = this.PlaceTransformed(r, block.GetInstanceTransform());
        if(obj != null) {
          this.session.GetStateTracker().AddState(obj, EditFlags.BlockMember, true, true);
        } else {
          failedIds.Add(r.Id);
        }
      }
    }

    /// <summary>
    /// Returns the new document object, or null when the source is null, the copy throws or the new
    /// id cannot be found.
    /// </summary>
    private RhinoObject PlaceTransformed(RhinoObject source, Transform xform)
    {
      if(source == null) {
        return null;
      }
      Guid id;
      if(source is InstanceObject nested) {
        // Transforms apply right to left, so the nested placement is applied first and the outer
        // instance's second.
        id = this.session.GetDocument().Objects.AddInstanceObject(nested.InstanceDefinition.Index, xform * nested.InstanceXform, nested.Attributes);
      } else {
        try {
          id = this.session.GetDocument().Objects.Transform(source.Id, xform, false);
        } catch(Exception) {
          return null;
        }
      }
      RhinoObject r = this.session.GetDocument().Objects.Find(id);
      if(r == null) {
        return null;
      }
      // Normals are flipped only for a negative determinant more than 1e-6 away from -1: a plain
      // mirror (det -1) is skipped, while a mirror that also doubles one axis (det -2) flips open
      // breps and all meshes; solid breps are left alone.
      if(xform.Determinant < 0.0 && Math.Abs(xform.Determinant + 1.0) > 1e-06) {
        if(r is BrepObject brepObject && brepObject.BrepGeometry.IsSolid == false) {
          brepObject.BrepGeometry.Flip();
          brepObject.CommitChanges();
        }
        if(r is MeshObject meshObject) {
          meshObject.MeshGeometry.Flip(true, true, true);
          meshObject.CommitChanges();
        }
      }
      return r;
    }
  }
}
