#pragma warning disable RECS0017
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlnoNor
{
    static class BriroNoSave
    {
        /// <summary>
        ///     It purges the objects that belong to the source block and registers the other
        ///     edited objects
        /// </summary>
        /// <param name="session">The session that is calling this function.</param>
        /// <returns>
        ///     A list of RhinoObjects
        /// </returns>
        public static RhinoObject[] CollectEditedObjects(
            Editing.BlockEditSession session)
        {
            List<RhinoObject> objectList = new List<RhinoObject>();

            foreach (RhinoObject rhinoObject in session.GetStateTracker().EditableObjects())
            {
                if (session.GetEditedBlock().IsEditedDefinitionInstance(rhinoObject))
                {
                    session.GetObjectModeController().Delete(rhinoObject);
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
        /// <param name="session">The session that is calling the function.</param>
        /// <param name="editedObjects">
        ///     The list of objects that are currently in the instance
        ///     definition.
        /// </param>
        public static void CheckEditedObjects(
            Editing.BlockEditSession session,
            RhinoObject[] editedObjects)
        {
            if (session.GetNameHandler().HasUserDefinedName())
            {
                // There are some blocks are grouped, need filter research
                var groupedObjects = editedObjects.Where(obj =>
                obj.Attributes.GroupCount > 0);
                if (groupedObjects.Any())
                {
                    Rhino.UI.Dialogs.ShowMessage("Error => Object is grouped, cancel rename block.", "BriroNo");
                }
            }
        }

        /// <summary>
        ///     It takes the edited objects from the session, and adds them to the block
        ///     instance definition
        /// </summary>
        /// <param name="session">The session that is calling the function.</param>
        /// <param name="editedObjects">
        ///     The objects to put into the instance definition.
        /// </param>
        public static void SaveToDefinition(
            Editing.BlockEditSession session,
            IEnumerable<RhinoObject> editedObjects)
        {
            List<GeometryBase> geometries = new List<GeometryBase>();
            List<ObjectAttributes> attributesList = new List<ObjectAttributes>();

            foreach (RhinoObject obj in editedObjects)
            {
                var xform = session.GetEditedBlock().GetInverseTransform();
                var geometry = obj.DuplicateGeometry();

                {
                    switch (geometry)
                    {
                        case Hatch h:
                            h.Transform(xform);
                            break;
                        case TextEntity t:
                            var ds = session.GetDocument().DimStyles.Find(t.DimensionStyleId, true);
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
                            if (session.GetEditedBlock().IsMirrored())
                            {
                                MakeDeformable(ref geometry);
                            }
                            geometry.Transform(xform);
                            break;
                    }
                }

                geometries.Add(geometry);

                var attributes = obj.Attributes.Duplicate();
                attributes.Transform(xform);

                attributesList.Add(attributes);
            }

            int instanceDefinitionIndex = session.GetEditedBlock().GetDefinitionIndex();
            Guid instanceId = session.GetEditedBlock().GetInstanceId();
            if (session.CreatesNewDefinition())
            {
                if (geometries.Any())
                {
                    string blockName = session.GetDocument().InstanceDefinitions.GetUnusedInstanceDefinitionName(session.GetEditedBlock().GetDefinitionName()); // get new unique name even it's a copy
                    instanceDefinitionIndex = session.GetDocument().InstanceDefinitions.Add
                    (blockName,
                                        string.Empty,
                                        Point3d.Origin,
                                        geometries,
                                        attributesList);
                    session.GetEditedBlock().UpdateDefinitionIndex(instanceDefinitionIndex);
                    if (!session.GetDocument().Objects.ReplaceInstanceObject(session.GetEditedBlock().GetInstanceId(), instanceDefinitionIndex))
                    {
                        Rhino.RhinoApp.WriteLine("{0}", instanceId);
                        return;
                    }
                }
            }
            else if (geometries.Any())
            {
                bool replaced = session.GetDocument().InstanceDefinitions.ModifyGeometry(instanceDefinitionIndex, geometries, attributesList);
                if (!replaced)
                {
                    RhinoApp.WriteLine("{0}", instanceId);
                    return;
                }
            }
            else
            {
                PurgeDefinition(session.GetDocument(), session.GetObjectModeController(), instanceDefinitionIndex, session.GetEditedBlock().GetDefinitionName());
            }
        }

        private static void PurgeDefinition(
        RhinoDoc doc, 
        ObjectModeController objectModeController, 
        int instanceDefinitionIndex, 
        string instanceDefinitionName)
        {
            var references = doc.InstanceDefinitions[instanceDefinitionIndex].GetReferences(0);
            objectModeController.Delete(references);

            foreach (var instanceDefinitionGeometry in doc.InstanceDefinitions[instanceDefinitionIndex].GetReferences(1))
            {
                var innerInstanceDefinition = doc.InstanceDefinitions.FirstOrDefault(d => d.GetObjects().Any(o => o.Id == instanceDefinitionGeometry.Id));

                if (innerInstanceDefinition != null && innerInstanceDefinition.GetObjects().All(rhinoObject => rhinoObject is InstanceObject instance && instance.InstanceDefinition.Index == instanceDefinitionIndex))
                {
                    PurgeDefinition(doc, objectModeController, innerInstanceDefinition.Index, innerInstanceDefinition.Name);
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
