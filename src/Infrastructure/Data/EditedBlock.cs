/*
 * Captures the picked instance's placement, definition and bounds once, when a block edit starts.
 * All values are fixed at construction except the definition index, which UpdateDefinitionIndex
 * can change later. The stored indices of every definition on the edit stack, plus this one, drive
 * IsEditedDefinitionInstance.
 */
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
    private int definitionIndex;
    private readonly InstanceObject instance;
    private readonly bool isMirrored;
    private readonly BoundingBox definitionBounds;
    private readonly string definitionName;
    private readonly BoundingBox instanceBounds;
    /// <summary>
    /// Indices of all definitions on the edit stack plus this one, fixed at construction.
    /// </summary>
    private readonly int[] definitionIndices;
    public Transform GetInstanceTransform() {
      return this.transform;
    }

    public Transform GetInverseTransform() {
      return this.inverseTransform;
    }

    public Guid GetInstanceId() {
      return this.instanceId;
    }

    public int GetDefinitionIndex() {
      return this.definitionIndex;
    }

    private void SetDefinitionIndex(int index) {
      this.definitionIndex = index;
    }

    public InstanceObject GetInstance() {
      return this.instance;
    }

    public bool IsMirrored() {
      return this.isMirrored;
    }

    public BoundingBox GetDefinitionBounds() {
      return this.definitionBounds;
    }

    public string GetDefinitionName() {
      return this.definitionName;
    }

    public BoundingBox GetInstanceBounds() {
      return this.instanceBounds;
    }

    public int[] GetEditedDefinitionIndices() {
      return this.definitionIndices;
    }

    public EditedBlock(InstanceObject instance)
    {
      this.instance = instance;
      // A non-invertible transform leaves the inverse as Transform.Unset.
      if(instance.InstanceXform.TryGetInverse(out Transform inverse)) {
        this.inverseTransform = inverse;
      } else {
        this.inverseTransform = Transform.Unset;
      }

      this.instanceId = instance.Id;
      this.transform = instance.InstanceXform;
      this.SetDefinitionIndex(instance.InstanceDefinition.Index);
      this.definitionName = instance.InstanceDefinition.Name;

      // An inverse's determinant is the reciprocal of the original's, so the sign matches: a
      // mirror with determinant -1 gives true.
      this.isMirrored = this.GetInverseTransform().Determinant < 0.0;

      BoundingBox bounds = BoundingBox.Empty;
      // Union of the definition objects' boxes in definition coordinates; with no objects it stays
      // BoundingBox.Empty.
      foreach(RhinoObject s in instance.InstanceDefinition.GetObjects()) {
        bounds.Union(s.Geometry.GetBoundingBox(true));
      }
      this.definitionBounds = bounds;

      var geometryBounds = BoundingBox.Empty;
      // The same union taken over the instance's sub-objects rather than the definition's objects.
      foreach(RhinoObject s in instance.GetSubObjects()) {
        geometryBounds.Union(s.Geometry.GetBoundingBox(true));
      }
      this.instanceBounds = geometryBounds;

      var indices = StateStack.GetEditedDefinitionIndices();
      indices.Add(this.GetDefinitionIndex());
      this.definitionIndices = indices.ToArray();
    }

    /// <summary>
    /// True only for an instance object whose definition index is in the stored array; any other
    /// object type gives false.
    /// </summary>
    public bool IsEditedDefinitionInstance(RhinoObject obj)
    {
      return obj is InstanceObject nested && this.GetEditedDefinitionIndices().Contains(nested.InstanceDefinition.Index);
    }

    /// <summary>
    /// Reads the definition's objects from the instance anew on each call.
    /// </summary>
    public RhinoObject[] GetDefinitionObjects() {
      return this.GetInstance().InstanceDefinition.GetObjects();
    }

    public void UpdateDefinitionIndex(int index) {
      this.SetDefinitionIndex(index);
    }
  }
}
