using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using AlnoNor;
using Utils;




namespace AlnoNor.Commands.AuxiliaryCommands
{
    public class GroundObjectsCommand : Command
    {
        static GroundObjectsCommand _instance;
        public GroundObjectsCommand()
        {
            _instance = this;
        }
        public override Guid Id => new Guid(Strings.GroundObjectsId());

        public static GroundObjectsCommand Instance => _instance;
        public override string EnglishName => Strings.GroundObjectsName();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record(UsageId.GroundObjects);
            if (RhinoGet.GetMultipleObjects(Messages.SelectObjectsToGroundPrompt(), false, ObjectType.AnyObject, out var gumballs) != Result.Success)
                return Result.Cancel;
            doc.Objects.Select(gumballs, false);
            doc.Views.Redraw();

            if (RhinoGet.GetMultipleObjects(Messages.SelectGroundObjectsPrompt(), false, ObjectType.AnyObject, out var ground_geometry) != Result.Success)
                return Result.Cancel;
            doc.Objects.Select(ground_geometry, false);
            doc.Views.Redraw();

            var breps = new List<Brep>();
            var meshes = new List<Mesh>();
            foreach (var ground in ground_geometry)
            {
                var geom = ground.Geometry();
                if (geom == null)
                    continue;
                switch (geom)
                {
                    case Brep b:
                        breps.Add(b);
                        break;
                    case Extrusion e:
                        breps.Add(e.ToBrep());
                        break;
                    case Surface s:
                        breps.Add(s.ToBrep());
                        break;
                    case Curve c:
                        if (c.IsClosed)
                            meshes.Add(Mesh.CreateFromClosedPolyline(c.Tessellate()));
                        break;
                    case Mesh m:
                        meshes.Add(m);
                        break;
                }
            }

            if (breps.Count + meshes.Count == 0)
            {
                RhinoApp.WriteLine(Messages.NoGroundGeometry());
                return Result.Failure;
            }

            var transformed = new HashSet<Guid>();
            foreach (ObjRef gumball in gumballs)
            {
                GeometryBase geom = gumball.Geometry();
                if (transformed.Contains(gumball.ObjectId) || geom is null)
                    continue;

                GeometryUtil.GetRelatedObjects(doc, gumball, out List<RhinoObject> allObjects, out List<Guid> allIds);
                bool isBlock = allObjects.Count > 1;

                if (isBlock)
                {
                    BoundingBox bbox = BoundingBox.Empty;
                    foreach (RhinoObject obj in allObjects)
                        bbox.Union(obj.Geometry.GetBoundingBox(true));

                    transformed.UnionWith(allIds);

                    var origin = bbox.PointAt(0.5, 0.5, 0);
                    var ray = new[] { origin };
                    var intersectionPoints = new List<Point3d>();
                    var breepIntersections = Intersection.ProjectPointsToBreps(breps, ray, Vector3d.ZAxis, 0.001);
                    if (breepIntersections != null) intersectionPoints.AddRange(breepIntersections);
                    var meshIntersections = Intersection.ProjectPointsToMeshes(meshes, ray, Vector3d.ZAxis, 0.001);
                    if (meshIntersections != null) intersectionPoints.AddRange(meshIntersections);
                    if (intersectionPoints.Count == 0) intersectionPoints.Add(origin);
                    var translation = Transform.Translation(intersectionPoints.OrderBy(e => e.Z).Last() - origin);
                    foreach (var obj in allObjects)
                        doc.Objects.Transform(obj, translation, true);
                }
                else
                {
                    BoundingBox cbox = geom.GetBoundingBox(true);
                    var origin = cbox.PointAt(0.5, 0.5, 0);
                    var ray = new[] { origin };
                    var IntersectionPoints = new List<Point3d>();
                    var breepIntersections = Intersection.ProjectPointsToBreps(breps, ray, Vector3d.ZAxis, 0.001);
                    if (breepIntersections != null) IntersectionPoints.AddRange(breepIntersections);
                    var meshIntersections = Intersection.ProjectPointsToMeshes(meshes, ray, Vector3d.ZAxis, 0.001);
                    if (meshIntersections != null) IntersectionPoints.AddRange(meshIntersections);
                    if (IntersectionPoints.Count == 0) IntersectionPoints.Add(origin);
                    var point = IntersectionPoints.OrderBy(e => e.Z).Last();
                    doc.Objects.Transform(gumball, Transform.Translation(point - origin), true);
                }
            }
            return Result.Success;
        }

    }
}
