/*
 * Lets the user pick meshes and then Brep or mesh targets, and moves each picked mesh's vertices
 * onto those targets along the world Z axis before writing the mesh back to the document. Filter
 * limits the second pick to Breps and meshes. For each mesh, RunCommand first projects onto the
 * Brep targets and then, starting from the vertices already moved, onto the mesh targets. Where
 * both kinds of target hit a vertex, the mesh hit is the one kept.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;

namespace AlnoNor.Commands.BelvoRix
{
    public class ProjectMesh : Command
    {
        public ProjectMesh()
        {
            Instance = this;
        }

        public override Guid Id => new Guid(Strings.ProjectMeshId());

        public static ProjectMesh Instance { get; private set; }

        public override string EnglishName => Strings.ProjectMeshName();

        /// <summary>
        /// Geometry filter for the target pick: it accepts an object only if it is a Brep or a
        /// mesh, and ignores the geometry and component arguments.
        /// </summary>
        private bool Filter(RhinoObject rhinoObject, GeometryBase geometryBase, ComponentIndex componentIndex)
        {
            if (rhinoObject.ObjectType == ObjectType.Brep || rhinoObject.ObjectType == ObjectType.Mesh)
            {
                return true;
            }

            return false;
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record((UsageId)212);

            ObjRef[] meshesToProject;
            if (RhinoGet.GetMultipleObjects(Strings.SelectMeshesToProjectPrompt(), false, ObjectType.Mesh, out meshesToProject) != Result.Success)
            {
                return Result.Cancel;
            }

            // Clears the first pick so the target prompt starts with nothing selected.
            doc.Objects.UnselectAll();
            doc.Views.Redraw();

            ObjRef[] projectionTargets;
            if (RhinoGet.GetMultipleObjects(Strings.SelectProjectionTargetsPrompt(), false, new GetObjectGeometryFilter(Filter), out projectionTargets) != Result.Success)
            {
                return Result.Cancel;
            }

            foreach (ObjRef objRef in meshesToProject)
            {
                Mesh mesh = objRef.Mesh();

                Brep[] breps = projectionTargets
                    .Where(target => target.Object().ObjectType == ObjectType.Brep).Select(target => target.Brep()).ToArray();

                // Each returned point i is a hit for the vertex at brepPointIndices[i], so results
                // map back by index and not by position. Vertices with no hit within tolerance
                // 0.001 are not in the index array and keep their place.
                Point3d[] brepProjectedPoints = Intersection.ProjectPointsToBrepsEx(breps, mesh.Vertices.ToPoint3dArray(),
                    Vector3d.ZAxis, 0.001, out int[] brepPointIndices);

                // If a vertex index appears more than once, the last hit in the array is the one
                // that stays.
                for (int i = 0; i < brepPointIndices.Length; i++)
                {
                    mesh.Vertices.SetVertex(brepPointIndices[i], brepProjectedPoints[i]);
                }

                Mesh[] meshes = projectionTargets.Where(target => target.Object().ObjectType == ObjectType.Mesh)
                    .Select(target => target.Mesh()).ToArray();

                Point3d[] meshProjectedPoints = Intersection.ProjectPointsToMeshesEx(meshes, mesh.Vertices.ToPoint3dArray(),
                    Vector3d.ZAxis, 0.001, out int[] meshPointIndices);

                for (int i = 0; i < meshPointIndices.Length; i++)
                {
                    mesh.Vertices.SetVertex(meshPointIndices[i], meshProjectedPoints[i]);
                }

                // Stores the edited mesh under the same object id as the picked one.
                doc.Objects.Replace(objRef.ObjectId, mesh);
            }

            return Result.Success;
        }
    }
}
