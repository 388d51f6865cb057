/*
 * Replaces the selected model-space objects with one block instance whose definition is aligned to
 * a plane the user picks. The objects are copied into the plane's local coordinates, and those
 * copies supply the geometry and attributes of a new definition based at the world origin. The
 * inverse mapping then places one instance where the originals were. The temporary copies are
 * deleted at the end, whether or not the definition was created.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using Rhino.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using AlnoNor.Helpers;

namespace AlnoNor.Commands.AuxiliaryCommands
{
    public class BlockInCPlaneCommand : Command
    {
        private static BlockInCPlaneCommand _instance;

        public BlockInCPlaneCommand()
        {
            Instance = this;
        }

        public override Guid Id => new Guid(CommandStatement.BlockInCPlaneId());

        public static BlockInCPlaneCommand Instance
        {
            get => _instance;
            private set => _instance = value;
        }

        public override string EnglishName => CommandStatement.BlockInCPlaneName();

        /// <summary>
        /// Selection filter: anything outside model space is rejected, and objects of the listed
        /// types pass only when IsNormal is true; any other type is refused.
        /// </summary>
        private bool GeometryFilter(RhinoObject rhinoObject, GeometryBase geometry, ComponentIndex componentIndex)
        {
            if (rhinoObject.Attributes.Space != ActiveSpace.ModelSpace)
                return false;

            switch (rhinoObject.ObjectType)
            {
                case ObjectType.Point:
                case ObjectType.Curve:
                case ObjectType.Surface:
                case ObjectType.Brep:
                case ObjectType.Mesh:
                case ObjectType.Annotation:
                case ObjectType.InstanceReference:
                case ObjectType.TextDot:
                case ObjectType.Hatch:
                case ObjectType.SubD:
                case ObjectType.Extrusion:
                    return rhinoObject.IsNormal;
                default:
                    return false;
            }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The true argument allows objects that were selected before the command started to be
            // used.
            var result = RhinoGet.GetMultipleObjects(Briritix_Util.BlockSelectObjectsPrompt(), true, GeometryFilter, out ObjRef[] objRefs);
            if (result == Result.Success && objRefs.Length > 0)
            {
                UsageReporter.Record(UsageId.BlockInCPlane);
                Plane plane = Plane3Point.GetPlane();
                if (!plane.IsValid)
                    return Result.Cancel;

                // toPlane re-expresses coordinates relative to the picked plane, so the plane's
                // origin lands on the world origin and its axes on world X, Y and Z; toWorld maps
                // back the other way.
                Transform toPlane = Transform.ChangeBasis(Plane.WorldXY, plane);
                Transform toWorld = Transform.ChangeBasis(plane, Plane.WorldXY);

                List<Guid> ids = new List<Guid>();
                foreach (ObjRef objRef in objRefs)
                {
                    // Passing false keeps the original and returns the id of a transformed copy;
                    // an empty Guid is reported, and that object is left out of the block.
                    Guid xformedId = doc.Objects.Transform(objRef, toPlane, false);
                    if (xformedId.Equals(Guid.Empty))
                    {
                        RhinoApp.WriteLine(string.Format(CommandStatement.TransformingFailed(), objRef.ObjectId));
                        continue;
                    }
                    ids.Add(xformedId);
                }
                IEnumerable<RhinoObject> objects = from id in ids select doc.Objects.FindId(id);
                string name = doc.InstanceDefinitions.GetUnusedInstanceDefinitionName();
                // Base point Point3d.Origin matches the picked plane's origin once toWorld is
                // applied; -1 means the definition was not added.
                int newDefnIndex = doc.InstanceDefinitions.Add(name, CommandStatement.DefaultText(), Point3d.Origin, from rhinoObject in objects select rhinoObject.Geometry, from rhinoObject in objects select rhinoObject.Attributes);
                if (newDefnIndex == -1)
                    RhinoApp.WriteLine(CommandStatement.AddingBlockTypeFailed());
                else
                {
                    // The originals are deleted only here, after the instance is placed, so a
                    // failed definition leaves them in the document.
                    doc.Objects.AddInstanceObject(newDefnIndex, toWorld);
                    foreach (ObjRef objRef in objRefs)
                    { doc.Objects.Delete(objRef, true, true); }
                }

                // Runs in both branches, because the plane-space copies served only as definition
                // input.
                doc.Objects.Delete(ids, true);
            }

            return result;
        }
    }
}
