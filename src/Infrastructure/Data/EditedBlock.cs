using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Linq;
namespace AlnoNor {
  internal class EditedBlock {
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
    public Transform GetInstanceTransform() {
      return this.transform;
    }

    public Transform GetInverseTransform() {
      return this.inverseTransform;
    }

    public Guid GetInstanceId() {
      return this.instanceId;
    }

    public Int32 GetDefinitionIndex() {
      return this.definitionIndex;
    }

    private void SetDefinitionIndex(Int32 index) {
      this.definitionIndex = index;
    }

    public InstanceObject GetInstance() {
      return this.instance;
    }

    public Boolean IsMirrored() {
      return this.isMirrored;
    }

    public BoundingBox GetDefinitionBounds() {
      return this.definitionBounds;
    }

    public String GetDefinitionName() {
      return this.definitionName;
    }

    public BoundingBox GetInstanceBounds() {
      return this.instanceBounds;
    }

    public Int32[] GetEditedDefinitionIndices() {
      return this.definitionIndices;
    }

    public EditedBlock(InstanceObject instance)
    {
      this.instance = instance;
      if(instance.InstanceXform.TryGetInverse(out Transform inverse)) {
        this.inverseTransform = inverse;
      } else {
        this.inverseTransform = Transform.Unset;
      }

      this.instanceId = instance.Id;
      this.transform = instance.InstanceXform;
      this.SetDefinitionIndex(instance.InstanceDefinition.Index);
      this.definitionName = instance.InstanceDefinition.Name;

      this.isMirrored = this.GetInverseTransform().Determinant < 0.0;

      BoundingBox bounds = BoundingBox.Empty;
      foreach(RhinoObject s in instance.InstanceDefinition.GetObjects()) {
        bounds.Union(s.Geometry.GetBoundingBox(true));
      }
      this.definitionBounds = bounds;

      var geometryBounds = BoundingBox.Empty;
      foreach(RhinoObject s in ((RhinoObject) instance).GetSubObjects()) {
        var bbox = s.Geometry.GetBoundingBox(true);
        geometryBounds.Union(bbox);
      }
      this.instanceBounds = geometryBounds;

      var indices = StateStack.GetEditedDefinitionIndices();
      indices.Add(this.GetDefinitionIndex());
      this.definitionIndices = indices.ToArray();
    }

    public Boolean IsEditedDefinitionInstance(RhinoObject obj)
    {
      return obj is InstanceObject nested && this.GetEditedDefinitionIndices().Contains(nested.InstanceDefinition.Index);
    }

    public RhinoObject[] GetDefinitionObjects() {
      return this.GetInstance().InstanceDefinition.GetObjects();
    }

    public void UpdateDefinitionIndex(Int32 index) {
      this.SetDefinitionIndex(index);
    }
  }
}
