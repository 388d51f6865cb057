using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using System;
using System.Linq;

namespace AlnoNor;

internal class OriginEditor
{
    private readonly Editing.BlockEditSession _session;
    public bool HasTransform() => _matrix.IsValid && _matrix.IsIdentity == false;
    private Transform _matrix = Transform.Unset;
    private bool _showOffset = true;

    public OriginEditor(Editing.BlockEditSession session)
    {
        _session = session;
    }

    /// <summary>
    /// Creates an object at the new matrix to allow the user to move them the origin point
    /// </summary>
    public Guid AddOriginMarker(Transform trans)
    {
        var pt = Point3d.Origin;
        pt.Transform(trans);
        var guid = _session.GetDocument().Objects.AddPoint(pt);
        _session.GetObjectModeController().TryFind(guid, out var obj);
        _session.GetStateTracker().AddState(obj, EditFlags.Locked | EditFlags.Temporary, true, true);
        return guid;
    }

    public void EditOrigin()
    {
        using (new InstanceEditDC.ConduitPause())
        {
            if (_session.GetEditMode() is not InstanceEditMode instanceMode)
                return;

            if (this.GetOriginInput(_session.GetEditedBlock().GetInverseTransform(),
                        out var inputResult,
                        out var objectGuid) == false)
                return;

            if (inputResult.IsValid == false || inputResult.IsIdentity == true)
                return;

            using (new UndoRecords.Record($"{Strings.ChangeBasePointUndoPrefix()}{_session.GetDisplayName()}{Strings.ClosingParenthesis()}",
                            _session.GetDocument()))
            {
                _session.GetDocument().AddCustomUndoEvent($"{Strings.ChangeBasePointUndoPrefix()}{_session.GetDisplayName()}{Strings.ClosingParenthesis()}",
                    OnUndoOriginEdit,
                    new UndoStruct(_matrix,
                                    objectGuid));
            }

            _matrix = inputResult;
            instanceMode.SetPendingTransform(_session.GetEditedBlock().GetInstanceTransform()* _matrix);
        }
    }

    private void OnUndoOriginEdit(object? sender, Rhino.Commands.CustomUndoEventArgs args)
    {
        if (args.Tag is not UndoStruct undoStruct)
            return;
        if (_session.GetEditMode() is not InstanceEditMode instanceMode)
            return;
        _matrix = undoStruct.Matrix;
        _session.GetObjectModeController().Delete(undoStruct.ObjectGuid);
        if (HasTransform() && _matrix.IsValid)
        {
            instanceMode.SetPendingTransform(_session.GetEditedBlock().GetInstanceTransform()* _matrix);
        }
        else
        {
            instanceMode.SetPendingTransform(Transform.Unset);
        }

        InstanceEditDC.Instance().GetOverlay().GetPanel().Invalidate();
        _session.GetDocument().ClearRedoRecords();
    }

    private bool GetOriginInput(Transform originXform,
                        out Transform inputTransform,
                        out Guid selectedObjGuid)
    {
        inputTransform = Transform.Unset;
        selectedObjGuid = Guid.Empty;

        bool useBasePoint = true;
        _showOffset = true;

        var label = Messages.ChangeOriginPrompt();
        var gp = new OptionGetter(_session.GetDocument(), label, null, true, true);
        var basePointOption = Messages.PickOption();
        var offsetOption = Messages.KeepInstancesOption();

        gp.AddToggle(basePointOption, useBasePoint, Messages.PickOptionPlane(), Messages.PickOptionPoint());

        gp.AddToggle(offsetOption, _showOffset, Messages.No(), Messages.Yes());

        if (gp.Get() == GetResult.Cancel)
            return false;

        useBasePoint = gp.GetBool(basePointOption);
        _showOffset = gp.GetBool(offsetOption);

        var getResult = Result.Success;
        var basePoint = Point3d.Unset;
        var selectionPlane = Plane.Unset;

        if (useBasePoint)
        {
            getResult = Rhino.Input.RhinoGet.GetPoint(Messages.PickNewOriginPrompt(), false, out basePoint);
        }
        else
        {
            selectionPlane = WorkPlanePicker.PickWorkPlane();
        }


        if (getResult == Result.Success)
        {
            if (basePoint.IsValid || selectionPlane.IsValid)
            {
                Vector3d offset;

                if (useBasePoint)
                {
                    var origin = Point3d.Origin;
                    offset = basePoint - origin;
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
                    offset = selectionPlane.Origin - Point3d.Origin;
                    selectionPlane.Transform(originXform);
                    inputTransform = Transform.PlaneToPlane(Plane.WorldXY, selectionPlane);
                }

                selectedObjGuid = AddOriginMarker(Transform.Translation(offset));

                return true;
            }
        }
        return false;
    }

    public void ApplyTransform()
    {
        int currIndex = _session.GetEditedBlock().GetDefinitionIndex();
        if (HasTransform() && _matrix.TryGetInverse(out var inverse))
        {
            var definitions = _session.GetDocument().InstanceDefinitions;
            var def = definitions[currIndex];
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

            if (definitions.ModifyGeometry(currIndex, geos, attribs))
            {
                if(_showOffset==false)
                {
                    _matrix = Transform.Unset;
                    return;
                }

                // Transform any instance of BlockDefinition
                var instanceIndex = def.Index;
                var instances = _session.GetDocument().Objects.GetObjectsByType<InstanceObject>(EnumeratorSettings).ToList();
                foreach (InstanceObject instance in instances)
                {
                    if (instance.InstanceDefinition.Index == instanceIndex)
                    {
                        var xf = instance.InstanceXform;
                        var ats = instance.Attributes.Duplicate();
                        _session.GetObjectModeController().Delete(instance);
                        _session.GetDocument().Objects.AddInstanceObject(instanceIndex, xf * _matrix, ats);
                    }
                }

                // Transform any BlockDefinition that itself contains an instance of BlockDefinition
                System.Collections.Generic.IEnumerable<InstanceDefinition> idefs =
                    definitions.Where(x => x.Index != instanceIndex && ContainsInstanceOf(x, instanceIndex));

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

                    _ = definitions.ModifyGeometry(item.Index, newGeometry, newAttributes);
                }
            }
            else
            {
                Rhino.UI.Dialogs.ShowMessage(Messages.DefinitionModifyFailed(),
                                        Messages.DialogTitle());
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
            var settings = new ObjectEnumeratorSettings();
            settings.IncludeGrips = false;
            settings.HiddenObjects = true;
            settings.IncludeLights = true;
            settings.LockedObjects = true;
            settings.DeletedObjects = false;
            return settings;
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
