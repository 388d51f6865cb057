using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using System;
using System.Linq;

namespace 뵊;

internal class 볷
{
    private readonly global::봕.ai _runner;
    public bool 뵊() => _matrix.IsValid && _matrix.IsIdentity == false;
    private Transform _matrix = Transform.Unset;
    private bool _showOffset = true;

    public 볷(global::봕.ai runner)
    {
        _runner = runner;
    }

    /// <summary>
    /// Creates an object at the new matrix to allow the user to move them the origin point
    /// </summary>
    public Guid 뵊(Transform trans)
    {
        var pt = Point3d.Origin;
        pt.Transform(trans);
        var guid = ((뵝)_runner).봁().Objects.AddPoint(pt);
        _runner.뵀().뵊(guid, out var obj);
        _runner.봕().봕(obj, 볳.볽 | 볳.봴, true, true);
        return guid;
    }

    public void 봕()
    {
        using (new 봚.b())
        {
            if (_runner.볽() is not 봷 jig)
                return;

            if (this.GetOriginInput(_runner.뵣().봕(),
                        out var inputResult,
                        out var objectGuid) == false)
                return;

            if (inputResult.IsValid == false || inputResult.IsIdentity == true)
                return;

            using (new 봺.ae($"{a.bl.볽봭()}{((뵝)_runner).볪()}{a.bl.뵆봆()}",
                            ((뵝)_runner).봁()))
            {
                ((뵝)_runner).봁().AddCustomUndoEvent($"{a.bl.볽봭()}{((뵝)_runner).볪()}{a.bl.뵆봆()}",
                    OnUndoHandleAdditionalItems,
                    new UndoStruct(_matrix,
                                    objectGuid));
            }

            _matrix = inputResult;
            jig.뵊(_runner.뵣().뵊()* _matrix);
        }
    }

    private void OnUndoHandleAdditionalItems(object? sender, Rhino.Commands.CustomUndoEventArgs args)
    {
        if (args.Tag is not UndoStruct undoStruct)
            return;
        if (_runner.볽() is not 봷 jig)
            return;
        _matrix = undoStruct.Matrix;
        _runner.뵀().뵊(undoStruct.ObjectGuid);
        if (뵊() && _matrix.IsValid)
        {
            jig.뵊(_runner.뵣().뵊()* _matrix);
        }
        else
        {
            jig.뵊(Transform.Unset);
        }

        global::뵊.봚.뵊().봕().봗().뵆();
        ((뵝)_runner).봁().ClearRedoRecords();
    }

    private bool GetOriginInput(Transform originXform,
                        out Transform inputTransform,
                        out Guid selectedObjGuid)
    {
        inputTransform = Transform.Unset;
        selectedObjGuid = Guid.Empty;

        bool shouldFindBC = true;
        _showOffset = true;

        var label = 볱.봱();
        var gp = new 봎(((뵝)_runner).봁(), label, null, true, true);
        var basePointOption = 볱.봕뵈();
        var offsetOption = 볱.볯();

        gp.뵊(basePointOption, shouldFindBC, 볱.봕봱(), 볱.봕뵉());

        gp.뵊(offsetOption, _showOffset, 볱.봽(), 볱.봕봎());

        if (gp.뵊() == GetResult.Cancel)
            return false;

        shouldFindBC = gp.뵊(basePointOption);
        _showOffset = gp.뵊(offsetOption);

        var get = Result.Success;
        var basePoint = Point3d.Unset;
        var selectionPlane = Plane.Unset;

        if (shouldFindBC)
        {
            get = Rhino.Input.RhinoGet.GetPoint(볱.봕봫(), false, out basePoint);
        }
        else
        {
            selectionPlane = AlnoNor.补助命令.设定工作平面();
        }


        if (get == Result.Success)
        {
            if (basePoint.IsValid || selectionPlane.IsValid)
            {
                Vector3d ofs;

                if (shouldFindBC)
                {
                    var origin = Point3d.Origin;
                    ofs = basePoint - origin;
                    basePoint.Transform(originXform);

                    if (origin.DistanceToSquared(basePoint) > 0.0)
                    {
                        inputTransform = Transform.Translation(basePoint - origin);
                    }
                    else
                    {
                        inputTransform = Transform.Unset;
                        return false;
                    }
                }
                else
                {
                    ofs = selectionPlane.Origin - Point3d.Origin;
                    selectionPlane.Transform(originXform);
                    inputTransform = Transform.PlaneToPlane(Plane.WorldXY, selectionPlane);
                }

                selectedObjGuid = 뵊(Transform.Translation(ofs));

                return true;
            }
        }
        return false;
    }

    public void 봚()
    {
        int currIndex = _runner.뵣().뵆();
        if (뵊() && _matrix.TryGetInverse(out var inverse))
        {
            var idef = ((뵝)_runner).봁().InstanceDefinitions;
            var def = idef[currIndex];
            if (def == null || def.IsDeleted == true)
            {
                _matrix = Transform.Unset;
                return;
            }

            // Transform BlockDefinition geometry
            var geos = new System.Collections.Generic.List<GeometryBase>();
            var attribs = new System.Collections.Generic.List<ObjectAttributes>();
            foreach (var obj in def.GetObjects())
            {
                var geo = obj.Geometry.Duplicate();
                geo.Transform(inverse);
                geos.Add(geo);
                attribs.Add(obj.Attributes.Duplicate());
            }

            if (idef.ModifyGeometry(currIndex, geos, attribs))
            {
                if(_showOffset==false)
                {
                    _matrix = Transform.Unset;
                    return;
                }

                // Transform any instance of BlockDefinition
                var instanceIndex = def.Index;
                var instances = ((뵝)_runner).봁().Objects.GetObjectsByType<InstanceObject>(EnumeratorSettings).ToList();
                foreach (InstanceObject instance in instances)
                {
                    if (instance.InstanceDefinition.Index == instanceIndex)
                    {
                        var xf = instance.InstanceXform;
                        var ats = instance.Attributes.Duplicate();
                        _runner.뵀().뵊(instance);
                        ((뵝)_runner).봁().Objects.AddInstanceObject(instanceIndex, xf * _matrix, ats);
                    }
                }

                // Transform any BlockDefinition that itself contains an instance of BlockDefinition
                System.Collections.Generic.IEnumerable<InstanceDefinition> idefs =
                    idef.Where(x => x.Index != instanceIndex && ContainsInstanceOf(x, instanceIndex));

                foreach (var item in idefs)
                {
                    var newGeometry = new System.Collections.Generic.List<GeometryBase>();
                    var newAttributes = new System.Collections.Generic.List<ObjectAttributes>();
                    foreach (var obj in item.GetObjects())
                    {
                        var geo = obj.Geometry;
                        if (obj is InstanceObject childInstance
                            && childInstance.InstanceDefinition.Index == instanceIndex)
                        {
                            var oldGeo = geo as InstanceReferenceGeometry;
                            var tranformedGeo = new InstanceReferenceGeometry(oldGeo.ParentIdefId,
                                                                        childInstance.InstanceXform *
                                                                        _matrix);
                            newGeometry.Add(tranformedGeo);
                        }
                        else
                            newGeometry.Add(geo.Duplicate());

                        newAttributes.Add(obj.Attributes.Duplicate());
                    }

                    _ = idef.ModifyGeometry(item.Index, newGeometry, newAttributes);
                }
            }
            else
            {
                Rhino.UI.Dialogs.ShowMessage(볱.봍(),
                                        볱.봻());
            }
        }

        _matrix = Transform.Unset;
    }

    /// <summary>
    /// Inefficient method as it iterate the whole instance object everytime
    /// </summary>
    private bool ContainsInstanceOf(InstanceDefinition idef, int checkIndex)
    {
        foreach (var item in idef.GetObjects())
        {
            if (item is InstanceObject instObj && instObj.InstanceDefinition.Index == checkIndex)
            {
                return true;
            }
        }
        return false;
    }

    private ObjectEnumeratorSettings EnumeratorSettings
    {
        get
        {
            var e = new ObjectEnumeratorSettings();
            e.IncludeGrips = false;
            e.HiddenObjects = true;
            e.IncludeLights = true;
            e.LockedObjects = true;
            e.DeletedObjects = false;
            return e;
        }
    }

    readonly struct UndoStruct
    {
        private readonly Transform _matrix;
        private readonly Guid _objGuid;

        public Transform Matrix => _matrix;
        public Guid ObjectGuid => _objGuid;

        public UndoStruct(Transform matrix, Guid objguid)
        {
            _matrix = matrix;
            _objGuid = objguid;
        }
    }
}
