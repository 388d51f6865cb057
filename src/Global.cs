#pragma warning disable RECS0017
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace 뵊
{
    static class 봤
    {
        /// <summary>
        ///     It purges the objects that belong to the source block and registers the other
        ///     edited objects
        /// </summary>
        /// <param name="frmBriroNo">The form that is calling this function.</param>
        /// <returns>
        ///     A list of RhinoObjects
        /// </returns>
        public static RhinoObject[] 뵊(
            global::봕.ai frmBriroNo)
        {
            List<RhinoObject> objectList = new List<RhinoObject>();

            foreach (RhinoObject rhinoObject in frmBriroNo.봕().뵣())
            {
                if (frmBriroNo.뵣().뵊(rhinoObject))
                {
                    frmBriroNo.뵀().뵊(rhinoObject);
                }
                else
                {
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
        public static void 뵊(
            global::봕.ai frmBriroNo,
            RhinoObject[] selectOldObjects)
        {
            if (frmBriroNo.봚().봚())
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
        public static void 뵊(
            global::봕.ai frmBriroNo,
            IEnumerable<RhinoObject> selectOldObjects)
        {
            List<GeometryBase> selectOldObjectsNew = new List<GeometryBase>();
            List<ObjectAttributes> attributesList = new List<ObjectAttributes>();

            foreach (RhinoObject rh in selectOldObjects)
            {
                var xform = frmBriroNo.뵣().봕();
                var geometry = rh.DuplicateGeometry();

                {
                    switch (geometry)
                    {
                        case Hatch h:
                            h.Transform(xform);
                            break;
                        case TextEntity t:
                            var ds = ((뵝)frmBriroNo).봁().DimStyles.Find(t.DimensionStyleId, true);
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
                            if (frmBriroNo.뵣().뵈())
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

                attributesList.Add(attributes);
            }

            int instanceDefinitionIndex = frmBriroNo.뵣().뵆();
            Guid _readOnlyInstanceId = frmBriroNo.뵣().봚();
            if (frmBriroNo.봁())
            {
                if (selectOldObjectsNew.Any())
                {
                    String blockName = ((뵝)frmBriroNo).봁().InstanceDefinitions.GetUnusedInstanceDefinitionName(frmBriroNo.뵣().본()); // get new unique name even it's a copy
                    instanceDefinitionIndex = ((뵝)frmBriroNo).봁().InstanceDefinitions.Add
                    (blockName,
                                        string.Empty,
                                        Point3d.Origin,
                                        selectOldObjectsNew,
                                        attributesList);
                    frmBriroNo.뵣().봕(instanceDefinitionIndex);
                    if (!((뵝)frmBriroNo).봁().Objects.ReplaceInstanceObject(frmBriroNo.뵣().봚(), instanceDefinitionIndex))
                    {
                        Rhino.RhinoApp.WriteLine("{0}", _readOnlyInstanceId);
                        return;
                    }
                }
            }
            else if (selectOldObjectsNew.Any())
            {
                bool replaced = ((뵝)frmBriroNo).봁().InstanceDefinitions.ModifyGeometry(instanceDefinitionIndex, selectOldObjectsNew, attributesList);
                if (!replaced)
                {
                    RhinoApp.WriteLine("{0}", _readOnlyInstanceId);
                    return;
                }
            }
            else
            {
                HardDeleteOriginalSelectObject(((뵝)frmBriroNo).봁(), frmBriroNo.뵀(), instanceDefinitionIndex, frmBriroNo.뵣().본());
            }
        }

        private static void HardDeleteOriginalSelectObject(
        RhinoDoc doc, 
        뵎 newObjectHandler, 
        int instanceDefinitionIndex, 
        string instanceDefinitionName)
        {
            var git = doc.InstanceDefinitions[instanceDefinitionIndex].GetReferences(0);
            newObjectHandler.뵊(git);

            foreach (var instanceDefinitionGeometry in doc.InstanceDefinitions[instanceDefinitionIndex].GetReferences(1))
            {
                var innerInstanceDefinition = doc.InstanceDefinitions.FirstOrDefault(d => d.GetObjects().Any(o => o.Id == instanceDefinitionGeometry.Id));

                if (innerInstanceDefinition != null && innerInstanceDefinition.GetObjects().All(rhinoObject => rhinoObject is InstanceObject lInsObj && lInsObj.InstanceDefinition.Index == instanceDefinitionIndex))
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
