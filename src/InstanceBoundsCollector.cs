using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlnoNor;

internal class InstanceBoundsCollector
{
    private readonly Editing.BlockEditSession _session;
    public BoundingBox[] GetInstanceBoxes() => _instanceBoxes;
    private BoundingBox[] _instanceBoxes = Array.Empty<BoundingBox>();
    public int GetInstanceCount() => _instanceBoxes.Length + 1;

    public InstanceBoundsCollector(Editing.BlockEditSession session)
    {
        _session = session;
    }

    public void Collect()
    {
        List<BoundingBox> list = new List<BoundingBox>();
        if (_session.GetObjectModeController().TryFind(_session.GetStateTracker().OutsideObjects().Keys, out var objs))
        {
            foreach (var obj in (from x in objs where IsCurrentDefinitionInstance(x) select x).Cast<InstanceObject>())
            {
                BoundingBox geoBBox = obj.Geometry.GetBoundingBox(true);
                geoBBox.Transform(Transform.Scale(geoBBox.Center, 1.05));
                list.Add(geoBBox);
            }

            if (list.Count > 0)
            {
                _instanceBoxes = list.ToArray();
            }
            else
            {
                _instanceBoxes = Array.Empty<BoundingBox>();
            }
        }
    }

    private bool IsCurrentDefinitionInstance(RhinoObject obj)
    {
        if (obj is not InstanceObject inst)
            return false;
        return inst.InstanceDefinition.Index == _session.GetEditedBlock().GetDefinitionIndex();
    }
}
