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

            ObjRef[] meshToMovePts;
            if (RhinoGet.GetMultipleObjects(Strings.SelectMeshesToProjectPrompt(), false, ObjectType.Mesh, out meshToMovePts) != Result.Success)
            {
                return Result.Cancel;
            }

            doc.Objects.UnselectAll();
            doc.Views.Redraw();

            ObjRef[] surfacesToMoveTo;
            if (RhinoGet.GetMultipleObjects(Strings.SelectProjectionTargetsPrompt(), false, new GetObjectGeometryFilter(Filter), out surfacesToMoveTo) != Result.Success)
            {
                return Result.Cancel;
            }

            foreach (ObjRef objRef in meshToMovePts)
            {
                Mesh mesh = objRef.Mesh();

                Brep[] breps = surfacesToMoveTo
                    .Where(e => e.Object().ObjectType == ObjectType.Brep).Select(e => e.Brep()).ToArray();

                Point3d[] newVertices = Intersection.ProjectPointsToBrepsEx(breps, mesh.Vertices.ToPoint3dArray(),
                    Vector3d.ZAxis, 0.001, out int[] borderFailures);

                for (int i = 0; i < borderFailures.Length; i++)
                {
                    mesh.Vertices.SetVertex(borderFailures[i], newVertices[i]);
                }

                Mesh[] meshes = surfacesToMoveTo.Where(e => e.Object().ObjectType == ObjectType.Mesh)
                    .Select(e => e.Mesh()).ToArray();

                Point3d[] newVertices2 = Intersection.ProjectPointsToMeshesEx(meshes, mesh.Vertices.ToPoint3dArray(),
                    Vector3d.ZAxis, 0.001, out int[] failures);

                for (int i = 0; i < failures.Length; i++)
                {
                    mesh.Vertices.SetVertex(failures[i], newVertices2[i]);
                }

                doc.Objects.Replace(objRef.ObjectId, mesh);
            }

            return Result.Success;
        }
    }
}
