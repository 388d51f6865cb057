using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace 뵊 {
  internal class 복 {
    private readonly Plane instancePlane;
    private readonly Dictionary<Guid, Plane> savedPlanes = new Dictionary<Guid, Plane>();
    public 복(global::봕.ai owner) {
      this.instancePlane = Plane.WorldXY;
      this.instancePlane.Transform(owner.뵣().뵊());
    }

    public void 뵊(RhinoDoc doc)
    {
      if(봉.뵊(봁.봿)) {
        foreach(RhinoView rhinoView in doc.Views.Where(i => i.ActiveViewport.ViewportType == ViewportType.StandardModelingViewport)) {
          Plane plane = rhinoView.ActiveViewport.ConstructionPlane();
          if(rhinoView.ActiveViewport.IsPlanView) {
            Vector3d zAxis = plane.ZAxis;
            if(zAxis.IsParallelTo(this.instancePlane.ZAxis) != 0) {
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

    public void 봕(RhinoDoc doc)
    {
      foreach(RhinoView rhinoView in doc.Views.Where(i => i.ActiveViewport.ViewportType == ViewportType.StandardModelingViewport)) {
        if(this.savedPlanes.TryGetValue(rhinoView.ActiveViewportID, out Plane plane)) {
          rhinoView.ActiveViewport.SetConstructionPlane(plane);
        };
      }
    }
  }
}
