using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Linq;
namespace 뵊 {
  internal class 볭 {
    private readonly Transform transform;
    private readonly Transform inverseTransform;
    private readonly Guid instanceId;
    private Int32 definitionIndex;
    private readonly InstanceObject instance;
    private readonly Boolean isMirrored;
    private readonly BoundingBox definitionBounds;
    private readonly String definitionName;
    private readonly BoundingBox instanceBounds;
    private readonly Int32[] definitionIndices;
    public Transform 뵊() {
      return this.transform;
    }

    public Transform 봕() {
      return this.inverseTransform;
    }

    public Guid 봚() {
      return this.instanceId;
    }

    public Int32 뵆() {
      return this.definitionIndex;
    }

    private void SetDefinitionIndex(Int32 index) {
      this.definitionIndex = index;
    }

    public InstanceObject 봪() {
      return this.instance;
    }

    public Boolean 뵈() {
      return this.isMirrored;
    }

    public BoundingBox 볽() {
      return this.definitionBounds;
    }

    public String 본() {
      return this.definitionName;
    }

    public BoundingBox 봴() {
      return this.instanceBounds;
    }

    public Int32[] 볺() {
      return this.definitionIndices;
    }

    public 볭(InstanceObject e)
    {
      this.instance = e;
      if(e.InstanceXform.TryGetInverse(out Transform inverse)) {
        this.inverseTransform = inverse;
      } else {
        this.inverseTransform = Transform.Unset;
      }

      this.instanceId = e.Id;
      this.transform = e.InstanceXform;
      this.SetDefinitionIndex(e.InstanceDefinition.Index);
      this.definitionName = e.InstanceDefinition.Name;

      this.isMirrored = this.봕().Determinant < 0.0;

      BoundingBox bounds = BoundingBox.Empty;
      foreach(RhinoObject s in e.InstanceDefinition.GetObjects()) {
        bounds.Union(s.Geometry.GetBoundingBox(true));
      }
      this.definitionBounds = bounds;

      var geometryBounds = BoundingBox.Empty;
      foreach(RhinoObject s in ((RhinoObject) e).GetSubObjects()) {
        var bbox = s.Geometry.GetBoundingBox(true);
        geometryBounds.Union(bbox);
      }
      this.instanceBounds = geometryBounds;

      var indices = 볶.볽();
      indices.Add(this.뵆());
      this.definitionIndices = indices.ToArray();
    }

    public Boolean 뵊(RhinoObject e)
    {
      return e is InstanceObject nested && this.볺().Contains(nested.InstanceDefinition.Index);
    }

    public RhinoObject[] 뵔() {
      return this.봪().InstanceDefinition.GetObjects();
    }

    public void 봕(Int32 e) {
      this.SetDefinitionIndex(e);
    }
  }
}
