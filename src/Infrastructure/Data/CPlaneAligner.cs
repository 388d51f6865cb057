/*
 * Aligns construction planes with the edited block and puts them back afterwards. The constructor
 * maps the world XY plane through the instance transform; AlignCPlanes saves each changed
 * viewport's plane under its viewport id, and RestoreCPlanes restores only the ids it finds among
 * the current standard modeling views.
 */
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlnoNor {
  internal class CPlaneAligner {
    private readonly Plane instancePlane;
    private readonly Dictionary<Guid, Plane> savedPlanes = new Dictionary<Guid, Plane>();
    public CPlaneAligner(Editing.BlockEditSession owner) {
      this.instancePlane = Plane.WorldXY;
      this.instancePlane.Transform(owner.GetEditedBlock().GetInstanceTransform());
    }

    public void AlignCPlanes(RhinoDoc doc)
    {
      // Does nothing unless the AlignCPlaneWithBlock preference is set.
      if(Preferences.Get(Preference.AlignCPlaneWithBlock)) {
        foreach(RhinoView rhinoView in doc.Views.Where(i => i.ActiveViewport.ViewportType == ViewportType.StandardModelingViewport)) {
          Plane plane = rhinoView.ActiveViewport.ConstructionPlane();
          if(rhinoView.ActiveViewport.IsPlanView) {
            // Plan views are aligned only when their plane's Z axis is parallel or antiparallel to
            // the block's, where IsParallelTo returns non-zero; other views are always aligned.
            if(plane.ZAxis.IsParallelTo(this.instancePlane.ZAxis) != 0) {
              this.savedPlanes[rhinoView.ActiveViewportID] = plane;
              rhinoView.ActiveViewport.SetConstructionPlane(this.instancePlane);
            };
          } else {
            this.savedPlanes[rhinoView.ActiveViewportID] = plane;
            rhinoView.ActiveViewport.SetConstructionPlane(this.instancePlane);
          }
        }
      }
    }

    /// <summary>
    /// Viewports with no saved plane keep the plane they have.
    /// </summary>
    public void RestoreCPlanes(RhinoDoc doc)
    {
      foreach(RhinoView rhinoView in doc.Views.Where(i => i.ActiveViewport.ViewportType == ViewportType.StandardModelingViewport)) {
        if(this.savedPlanes.TryGetValue(rhinoView.ActiveViewportID, out Plane plane)) {
          rhinoView.ActiveViewport.SetConstructionPlane(plane);
        };
      }
    }
  }
}
