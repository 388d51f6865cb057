/*
 * Moves chosen objects straight up or down so the bottom centre of each object, or of each set of
 * related objects, lands on chosen ground geometry. The command first asks for the objects to move
 * and then for the ground objects. Ground objects are sorted into a brep list and a mesh list:
 * extrusions and surfaces become breps, and closed curves become meshes. Each object to move is
 * expanded with GetRelatedObjects, and the ids of moved sets are recorded so a set is moved once
 * even when several of its members were picked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Utils;




namespace AlnoNor.Commands.AuxiliaryCommands
{
    public class GroundObjectsCommand : Command
    {
        /// <summary>
        /// The constructor sets this field, so Instance returns the command object constructed most
        /// recently.
        /// </summary>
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
            if (RhinoGet.GetMultipleObjects(Messages.SelectObjectsToGroundPrompt(), false, ObjectType.AnyObject, out var objectsToGround) != Result.Success)
                return Result.Cancel;
            doc.Objects.Select(objectsToGround, false);
            doc.Views.Redraw();

            if (RhinoGet.GetMultipleObjects(Messages.SelectGroundObjectsPrompt(), false, ObjectType.AnyObject, out var groundRefs) != Result.Success)
                return Result.Cancel;
            doc.Objects.Select(groundRefs, false);
            doc.Views.Redraw();

            var breps = new List<Brep>();
            var meshes = new List<Mesh>();
            foreach (var groundRef in groundRefs)
            {
                // Ground references with no geometry are skipped.
                var geom = groundRef.Geometry();
                if (geom == null)
                    continue;
                switch (geom)
                {
                    case Brep brep:
                        breps.Add(brep);
                        break;
                    case Extrusion extrusion:
                        breps.Add(extrusion.ToBrep());
                        break;
                    case Surface surface:
                        breps.Add(surface.ToBrep());
                        break;
                    // Only closed curves count as ground. The curve is tessellated into a polyline
                    // and meshed as a flat patch. Open curves, and any geometry type not matched
                    // here, are ignored.
                    case Curve curve:
                        if (curve.IsClosed)
                            meshes.Add(Mesh.CreateFromClosedPolyline(curve.Tessellate()));
                        break;
                    case Mesh mesh:
                        meshes.Add(mesh);
                        break;
                }
            }

            // Fails when no usable ground is left, for example when every picked ground object was
            // an open curve.
            if (breps.Count + meshes.Count == 0)
            {
                RhinoApp.WriteLine(Messages.NoGroundGeometry());
                return Result.Failure;
            }

            // Holds the ids of sets already moved, so picking two members of one set does not move
            // that set twice.
            var transformed = new HashSet<Guid>();
            foreach (ObjRef objectToGround in objectsToGround)
            {
                GeometryBase geom = objectToGround.Geometry();
                if (transformed.Contains(objectToGround.ObjectId) || geom is null)
                    continue;

                GeometryUtil.GetRelatedObjects(doc, objectToGround, out List<RhinoObject> allObjects, out List<Guid> allIds);
                // When more than one related object is found, the whole set moves by a single
                // translation computed from their combined box.
                bool isGroup = allObjects.Count > 1;

                if (isGroup)
                {
                    // Starts empty so that Union grows it to cover the world-aligned box of every
                    // member.
                    BoundingBox bbox = BoundingBox.Empty;
                    foreach (RhinoObject obj in allObjects)
                        bbox.Union(obj.Geometry.GetBoundingBox(true));

                    transformed.UnionWith(allIds);

                    // PointAt(0.5, 0.5, 0) is the centre of the box's bottom face. For example, a
                    // box from (0,0,2) to (4,6,5) gives (2,3,2).
                    var origin = bbox.PointAt(0.5, 0.5, 0);
                    var ray = new[] { origin };
                    var intersectionPoints = new List<Point3d>();
                    // Projects along the Z axis with tolerance 0.001. Hits on breps and on meshes
                    // are gathered into one list.
                    var brepIntersections = Intersection.ProjectPointsToBreps(breps, ray, Vector3d.ZAxis, 0.001);
                    if (brepIntersections != null) intersectionPoints.AddRange(brepIntersections);
                    var meshIntersections = Intersection.ProjectPointsToMeshes(meshes, ray, Vector3d.ZAxis, 0.001);
                    if (meshIntersections != null) intersectionPoints.AddRange(meshIntersections);
                    // If nothing is hit, the origin itself is used, so the translation is zero and
                    // the set stays where it is.
                    if (intersectionPoints.Count == 0) intersectionPoints.Add(origin);
                    // The highest hit wins. For example, with hits at Z 1 and Z 3 and the origin
                    // at Z 2, the vector is (0,0,1), which lifts the set by 1. Because the
                    // projection runs along Z, only Z changes.
                    var translation = Transform.Translation(intersectionPoints.OrderBy(pt => pt.Z).Last() - origin);
                    foreach (var obj in allObjects)
                        doc.Objects.Transform(obj, translation, true);
                }
                else
                {
                    // A single object uses its own bounding box and follows the same projection
                    // steps as a set.
                    BoundingBox cbox = geom.GetBoundingBox(true);
                    var origin = cbox.PointAt(0.5, 0.5, 0);
                    var ray = new[] { origin };
                    var intersectionPoints = new List<Point3d>();
                    var brepIntersections = Intersection.ProjectPointsToBreps(breps, ray, Vector3d.ZAxis, 0.001);
                    if (brepIntersections != null) intersectionPoints.AddRange(brepIntersections);
                    var meshIntersections = Intersection.ProjectPointsToMeshes(meshes, ray, Vector3d.ZAxis, 0.001);
                    if (meshIntersections != null) intersectionPoints.AddRange(meshIntersections);
                    if (intersectionPoints.Count == 0) intersectionPoints.Add(origin);
                    var point = intersectionPoints.OrderBy(pt => pt.Z).Last();
                    // The true argument replaces the original object instead of keeping it
                    // alongside the moved copy.
                    doc.Objects.Transform(objectToGround, Transform.Translation(point - origin), true);
                }
            }
            return Result.Success;
        }

    }
}
