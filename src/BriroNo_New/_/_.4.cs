using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace 뵊;

internal class InstanceBoundsCollector
{
    private readonly global::봕.ai _runner;
    public BoundingBox[] InnerBounds { get => _innerBounds; private set => _innerBounds = value; }
    private BoundingBox[] _innerBounds = Array.Empty<BoundingBox>();
    public int BoxCount => InnerBounds.Length + 1;

    public InstanceBoundsCollector(global::봕.ai runner)
    {
        _runner = runner;
    }

    public void Collect()
    {
        List<BoundingBox> list = new List<BoundingBox>();
        if (_runner.뵀().뵊(_runner.봕().볺().Keys, out var objs))
        {
            foreach (var obj in (from x in objs where IsCurrentDefinitionInstance(x) select x).Cast<InstanceObject>())
            {
                BoundingBox geoBBox = obj.Geometry.GetBoundingBox(true);
                geoBBox.Transform(Transform.Scale(geoBBox.Center, 1.05));
                list.Add(geoBBox);
            }

            if (list.Count > 0)
            {
                InnerBounds = list.ToArray();
            }
        }
    }

    private bool IsCurrentDefinitionInstance(RhinoObject obj)
    {
        if (obj is not InstanceObject inst)
            return false;
        return inst.InstanceDefinition.Index == _runner.뵣().뵆();
    }
}
