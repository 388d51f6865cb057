#pragma warning disable RECS0017
using AlnoNor.Editing;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlnoNor.Core
{
    static class BriroNoSave
    {
        /// <summary>
        ///     It purges the objects that belong to the source block and registers the other
        ///     edited objects
        /// </summary>
        /// <param name="frmBriroNo">The form that is calling this function.</param>
        /// <returns>
        ///     A list of RhinoObjects
        /// </returns>
        public static RhinoObject[] CollectEditedObjects(
            BriroNoForm frmBriroNo)
        {
            List<RhinoObject> objectList = new List<RhinoObject>();

            foreach (RhinoObject rhinoObject in frmBriroNo.Workspace().Objects())
            {
                if (frmBriroNo.Block().IsSourceObject(rhinoObject))
                {
                    frmBriroNo.ObjectHandler().Purge(rhinoObject);
                }
                else
                {
                    frmBriroNo.ObjectHandler().Register(rhinoObject);

                    objectList.Add(rhinoObject);
                }
            }

            return objectList.ToArray();
        }

        /// <summary>
        ///     When no objects are left, it records the references of the edited block. It warns
        ///     when grouped objects keep the block from being renamed
        /// </summary>
        /// <param name="frmBriroNo">The form that is calling the function.</param>
        /// <param name="selectOldObjects">
        ///     The list of objects that are currently in the instance
        ///     definition.
        /// </param>
        public static void CheckEditedObjects(
            BriroNoForm frmBriroNo,
            RhinoObject[] selectOldObjects)
        {
            if (selectOldObjects.Length == 0)
            {
                foreach (InstanceObject instanceObject in frmBriroNo.Document().InstanceDefinitions[frmBriroNo.Block().DefinitionIndex()].GetReferences(1))
                {
                    frmBriroNo.History().Record(instanceObject);

                    frmBriroNo.ObjectHandler().Register(instanceObject);
                }
            }

            if (BriroNoSettings.IsEnabled(BriroNoSetting.RenameBlock))
            {
                // There are some blocks are grouped, need filter research
                var objectList = selectOldObjects.Where(e =>
                e.Attributes.GroupCount > 0);
                if (objectList.Any())
                {
                    Rhino.UI.Dialogs.ShowMessage("Error => Object is grouped, cancel rename block.", "BriroNo");
                }
            }
        }

        /// <summary>
        ///     It takes the edited objects from the brirono form, and adds them to the block
        ///     instance definition
        /// </summary>
        /// <param name="frmBriroNo">The form that is calling the function.</param>
        /// <param name="selectOldObjects">
        ///     The objects to put into the instance definition.
        /// </param>
        public static void SaveToDefinition(
            BriroNoForm frmBriroNo,
            IEnumerable<RhinoObject> selectOldObjects)
        {
            List<GeometryBase> selectOldObjectsNew = new List<GeometryBase>();
            List<ObjectAttributes> attributesList = new List<ObjectAttributes>();

            foreach (RhinoObject rh in selectOldObjects)
            {
                var xform = frmBriroNo.Block().Xform();
                var geometry = rh.DuplicateGeometry();

                {
                    switch (geometry)
                    {
                        case Hatch h:
                            h.Transform(xform);
                            break;
                        case TextEntity t:
                            var ds = frmBriroNo.Document().DimStyles.Find(t.DimensionStyleId, true);
                            if (ds != null)
                            {
                                t.Transform(xform, ds);
                            }
                            else
                            {
                                t.Transform(xform);
                            }
                            break;
                        default:
                            if (frmBriroNo.Block().Solidify())
                            {
                                MakeDeformable(ref geometry);
                            }
                            geometry.Transform(xform);
                            break;
                    }
                }

                selectOldObjectsNew.Add(geometry);

                var attributes = rh.Attributes.Duplicate();
                attributes.Transform(xform);

                TextureMappingHelper.AdjustMaterials(attributes);
                attributesList.Add(attributes);
            }

            int instanceDefinitionIndex = frmBriroNo.Block().DefinitionIndex();
            Guid _readOnlyInstanceId = frmBriroNo.Block().InstanceId();
            if (frmBriroNo.CreatesNewDefinition())
            {
                if (selectOldObjectsNew.Any())
                {
                    String blockName = frmBriroNo.Document().InstanceDefinitions.GetUnusedInstanceDefinitionName(frmBriroNo.Source().BlockName()); // get new unique name even it's a copy
                    instanceDefinitionIndex = frmBriroNo.Document().InstanceDefinitions.Add
                    (blockName,
                                        string.Empty,
                                        Point3d.Origin,
                                        selectOldObjectsNew,
                                        attributesList);
                    frmBriroNo.Block().SetDefinitionIndex(instanceDefinitionIndex);
                    if (!frmBriroNo.Document().Objects.ReplaceInstanceObject(frmBriroNo.Block().InstanceId(), instanceDefinitionIndex))
                    {
                        Rhino.RhinoApp.WriteLine("{0}", _readOnlyInstanceId);
                        return;
                    }
                }
            }
            else if (selectOldObjectsNew.Any())
            {
                bool replaced = frmBriroNo.Document().InstanceDefinitions.ModifyGeometry(instanceDefinitionIndex, selectOldObjectsNew, attributesList);
                if (!replaced)
                {
                    RhinoApp.WriteLine("{0}", _readOnlyInstanceId);
                    return;
                }
            }
            else
            {
                HardDeleteOriginalSelectObject(frmBriroNo.Document(), frmBriroNo.ObjectHandler(), instanceDefinitionIndex, frmBriroNo.Block().DefinitionName());
            }
        }

        private static void HardDeleteOriginalSelectObject(
        RhinoDoc doc, 
        NewObjectHandler newObjectHandler, 
        int instanceDefinitionIndex, 
        string instanceDefinitionName)
        {
            var git = doc.InstanceDefinitions[instanceDefinitionIndex].GetReferences(0);
            newObjectHandler.Purge(git);

            foreach (var instanceDefinitionGeometry in doc.InstanceDefinitions[instanceDefinitionIndex].GetReferences(1))
            {
                var innerInstanceDefinition = instanceDefinitionGeometry.InstanceDefinition;

                if (innerInstanceDefinition.GetObjects().All(rhinoObject => rhinoObject is InstanceObject lInsObj && lInsObj.InstanceDefinition.Index == instanceDefinitionIndex))
                {
                    HardDeleteOriginalSelectObject(doc, newObjectHandler, innerInstanceDefinition.Index, innerInstanceDefinition.Name);
                }
            }

            if (!doc.InstanceDefinitions.Delete(instanceDefinitionIndex, true, false))
            {
                Rhino.RhinoApp.WriteLine("{0}", string.Format("Error: HardDeleteOriginalSelectObject failed to delete a block definition {0} {1}", instanceDefinitionName, instanceDefinitionIndex));
            }
        }

        private static void MakeDeformable(ref GeometryBase g)
        {
            bool isDeformableBefore = g.MakeDeformable();
            switch (g)
            {
                case Extrusion ex:
                    {
                        if (!isDeformableBefore)
                        {
                            var brep = ex.ToBrep();
                            brep.Flip();
                            g = brep;
                        }

                        break;
                    }
                case Brep br:
                    {
                        br.Flip();
                        break;
                    }
                case Mesh m:
                    {
                        m.Flip(true, true, true);
                        break;
                    }
            }
        }
    }
}
