/*
 * Turns each picked model-space object into its own block definition and puts an instance of that
 * block in the object's place. GeometryFilter limits what can be picked. RunCommand then handles
 * each pick in turn: it uses the bounding-box minimum as the definition's base point and adds the
 * definition under an unused name. It inserts an instance moved by that same offset and deletes
 * the original. At the end only the new instances are selected, and their count is printed.
 */
using System;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Collections.Generic;
using AlnoNor.Helpers;

namespace AlnoNor.Commands.AuxiliaryCommands
{
    public class BlockSelectedObjects : Command
    { 

        public BlockSelectedObjects()
        {
            // Storing the instance Rhino constructs lets the static Instance property return it.
            _instance = this;
        }
        private static BlockSelectedObjects _instance;
        private readonly bool _allowInstances;

        public override Guid Id => new Guid(CommandStatement.BlockSelectedObjectsId());

        ///<summary>The only instance of the BlockSelectedObjects command.</summary>
        public static BlockSelectedObjects Instance => _instance;

        public override string EnglishName => CommandStatement.BlockSelectedObjectsName();

        /// <summary>
        /// Selection filter: objects outside model space are rejected. Instance references are
        /// rejected while _allowInstances is false. Otherwise only the listed geometry types pass,
        /// and every other type falls to the default false.
        /// </summary>
        private bool GeometryFilter(RhinoObject rhinoObject, GeometryBase geometry, ComponentIndex componentIndex)
        {
            if (rhinoObject.Attributes.Space != ActiveSpace.ModelSpace)
                return false;
            if (!_allowInstances)
                if (rhinoObject.ObjectType == ObjectType.InstanceReference)
                    return false;

            switch (rhinoObject.ObjectType)
            {
                case ObjectType.Point:
                case ObjectType.Curve:
                case ObjectType.Surface:
                case ObjectType.Brep:
                case ObjectType.Mesh:
                case ObjectType.Annotation:
                case ObjectType.TextDot:
                case ObjectType.Hatch:
                case ObjectType.SubD:
                case ObjectType.Extrusion:
                    return true;
                default:
                    return false;
            }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record(UsageId.BlockSelectedObjects);
            // The true argument accepts an empty pick. In that case the success-and-non-null check
            // below fails and the command ends with Result.Nothing.
            var result = RhinoGet.GetMultipleObjects(CommandStatement.BlockSelectedObjectsPrompt(), true, GeometryFilter, out var objRefs);
            // Clearing the selection first means the final Select call leaves only the new
            // instances selected.
            doc.Objects.UnselectAll();
            if (result == Result.Success && objRefs != null)
            {
                var ids = new List<Guid>();
                foreach (var objRef in objRefs)
                {
                    var rhObj = objRef.Object();
                    // Worked example: a box whose minimum corner is (2,3,0) gets base point
                    // (2,3,0), so the definition stores it relative to that point. The instance's
                    // translation by (2,3,0) then puts it back where it was.
                    var bb = rhObj.Geometry.GetBoundingBox(false);
                    var offset = bb.Min;
                    // The name is requested inside the loop after the previous Add, so each object
                    // gets a distinct block name.
                    var name = doc.InstanceDefinitions.GetUnusedInstanceDefinitionName(CommandStatement.BlockNamePrefix());
                    var index = doc.InstanceDefinitions.Add(name, CommandStatement.DefaultText(), offset, rhObj.Geometry, rhObj.Attributes);
                    var id = doc.Objects.AddInstanceObject(index, Transform.Translation((Vector3d)offset), rhObj.Attributes);
                    ids.Add(id);
                    // The original is removed only after its replacement instance exists.
                    doc.Objects.Delete(objRef, true, true);
                }

                if (ids.Count > 0)
                {
                    doc.Objects.Select(ids);
                    doc.Views.Redraw();
                    RhinoApp.WriteLine(string.Format(Briritix_Util.BlockCountMessage(), ids.Count));
                    return Result.Success;
                }
            }
            doc.Views.Redraw();
            return Result.Nothing;
        }
    }
}
