using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace 뵊;

internal class 뵟
{
    private readonly global::봕.ai _runner;
    public BoundingBox[] 뵊() => _innerBounds;
    private BoundingBox[] _innerBounds = Array.Empty<BoundingBox>();
    public int 봕() => _innerBounds.Length + 1;

    public 뵟(global::봕.ai runner)
    {
        _runner = runner;
    }

    public void 봚()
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
                _innerBounds = list.ToArray();
            }
            else
            {
                _innerBounds = Array.Empty<BoundingBox>();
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
