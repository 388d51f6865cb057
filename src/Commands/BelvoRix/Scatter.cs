/*
 * Copies one object, or every member of the groups it belongs to, onto random points on a target
 * brep, surface, extrusion, mesh or closed curve. RunCommand turns the target into a Brep or a
 * Mesh, then loops on command-line options. Each option change calls UpdatePreview, which
 * recomputes the placement transforms through GetTransforms and refills the shared preview
 * conduit. When the user accepts with Enter, AddTransformedCopies commits the transforms from the
 * last preview. The mesh overload of GetTransforms spreads samples over faces in proportion to
 * their area, and each transform maps the bottom-centre point of the source onto a sampled plane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoObject = Rhino.DocObjects.RhinoObject;

namespace AlnoNor.Commands.BelvoRix
{
    public class Scatter : Command
    {
        /// <summary>
        /// Set by the constructor, so Instance returns the most recently constructed command
        /// object.
        /// </summary>
        private static Scatter instance;
        /// <summary>
        /// Created once per command object and reused across runs; every return after RunCommand
        /// enables it also clears and disables it.
        /// </summary>
        readonly PreviewConduit preview;
        public Scatter()
        {
            instance = this;
            preview = new PreviewConduit();
        }
        public override Guid Id { get => new Guid(Strings.ScatterId()); }
        public static Scatter Instance => instance;
        public override string EnglishName => Strings.ScatterName();
        /// <summary>
        /// Angle tolerance handed to Curve.ToPolyline when CastCurveToPolyline has to approximate a
        /// curve that is not already a polyline.
        /// </summary>
        public const double AngleTolerance = 0.01;
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The first pick is the object to copy; it is highlighted so it stays visible while
            // the target is picked.
            Result result = RhinoGet.GetOneObject(Strings.SelectObjectToScatterPrompt(), false, ObjectType.AnyObject, out ObjRef objRefFrom);
            if (result != Result.Success) return result;
            doc.Objects.Select(objRefFrom, false);
            doc.Views.Redraw();
            result = RhinoGet.GetOneObject(Strings.SelectScatterTargetPrompt(), false, ObjectType.AnyObject, out ObjRef objRefTo);
            if (result != Result.Success) return result;
            doc.Objects.Select(objRefTo, false);
            GeometryBase targetGeometry = objRefTo.Geometry();
            if (targetGeometry == null) return Result.Failure;
            Brep surface = null;
            Mesh mesh = null;
            switch (targetGeometry.ObjectType)
            {
                case ObjectType.Brep:
                    surface = targetGeometry as Brep;
                    break;

                // A curve target is closed in place, turned into a polyline and filled with a
                // mesh; the result of MakeClosed is not checked, and a null mesh ends the command.
                case ObjectType.Curve:
                    Curve c = targetGeometry as Curve;
                    c.MakeClosed(0d);
                    mesh = Mesh.CreateFromClosedPolyline(CastCurveToPolyline(c));
                    if (mesh == null)
                    {
                        RhinoApp.WriteLine(Strings.ScatterCurveMeshFailed());
                        return Result.Failure;
                    }
                    break;

                case ObjectType.Mesh:
                    mesh = targetGeometry as Mesh;
                    break;

                case ObjectType.Surface:
                    // Surfaces and extrusions become Breps, so UpdatePreview only has to choose
                    // between the Brep and Mesh overloads of GetTransforms.
                    surface = (targetGeometry as Surface).ToBrep();
                    break;

                case ObjectType.Extrusion:
                    surface = (targetGeometry as Extrusion).ToBrep();
                    break;

                default:
                    RhinoApp.WriteLine(Strings.ScatterUnsupportedTargetPrefix() + targetGeometry.ObjectType.ToString());
                    return Result.Failure;
            }
            preview.Clear();
            preview.Enabled = true;
            // get main object first
            List<GeometryBase> geoms = new List<GeometryBase>();
            // Each entry supplies the ObjectId of a document object to copy and the attributes its
            // copies start from.
            List<ObjectAttributes> oas = new List<ObjectAttributes>();

            // Group membership decides what is copied: if the picked object shares groups with
            // other objects, all of those members are copied together and selected. An ungrouped
            // object, or one that is alone in its groups, goes through the else branch on its own.
            GetGroupMembers(doc,
                objRefFrom,
                out List<RhinoObject> rhObjsSelected,
                out List<Guid> selectedGuids);

            if (rhObjsSelected.Count > 1)
            {
                foreach (RhinoObject rhObj in rhObjsSelected)
                {
                    geoms.Add(rhObj.Geometry);
                    doc.Objects.Select(rhObj.Id, true);
                    oas.Add(rhObj.Attributes);
                }
            }
            else
            {
                geoms.Add(objRefFrom.Geometry());
                oas.Add(objRefFrom.Object().Attributes);
            }

            // The union box of all source pieces gives the anchor point used by UpdatePreview: its
            // centre in X and Y, at its lowest Z.
            BoundingBox boundingBox = BoundingBox.Empty;
            foreach (GeometryBase item in geoms)
                boundingBox.Union(item.GetBoundingBox(true));

            List<Transform> transforms = new List<Transform>();
            doc.Views.Redraw();

            Random random = new Random();
            // Count, rotate and orientation come from stored settings and are written back on
            // success; the seed is a fresh random value from 0 to 99 on each run and is not
            // stored.
            int count = Settings.GetInteger(Strings.ScatterCountSettingKey(), 10);
            int seed = random.Next(100);
            bool rotate = Settings.GetBool(Strings.ScatterRotateSettingKey(), true);
            bool keepZ = Settings.GetBool(Strings.ScatterKeepZSettingKey(),true);
            // On the command line, count is limited to 1..100000 and seed to 0..100000.
            OptionInteger optCount = new OptionInteger(count, 1, 100000);
            OptionInteger optSeed = new OptionInteger(seed, 0, 100000);
            OptionToggle optRot = new OptionToggle(rotate, Strings.ScatterRotateNo(), Strings.ScatterRotateYes());
            OptionToggle keepZOpt = new OptionToggle(keepZ, Strings.ScatterOrientationNormal(), Strings.ScatterOrientationWorldZ());

            GetOption go = new GetOption();
            go.SetCommandPrompt(Strings.ScatterOptionsPrompt());
            go.AcceptNothing(true);

            // If the first preview adds nothing, the command cleans up and fails before offering
            // any options.
            if (!UpdatePreview(doc ,rotate,keepZ, count, boundingBox,geoms, surface, mesh, seed, ref transforms))
            {
                optCount.Dispose();
                optRot.Dispose();
                keepZOpt.Dispose();
                optSeed.Dispose();
                go.Dispose();
                preview.Clear();
                preview.Enabled = false;
                return Result.Failure;
            }
            while (true)
            {
                // Options are cleared and re-added on every pass, and the chosen option is matched
                // against the indexes returned here.
                go.ClearCommandOptions();
                int counti = go.AddOptionInteger(Strings.ScatterCountOption(), ref optCount);
                int seedi = go.AddOptionInteger(Strings.ScatterSeedOption(), ref optSeed);
                int keepZInd = go.AddOptionToggle(Strings.ScatterOrientationNormal(), ref keepZOpt);
                int rotInd = go.AddOptionToggle(Strings.ScatterRotateOption(), ref optRot);
                GetResult res = go.Get();
                switch (res)
                {
                    case GetResult.Option:
                        CommandLineOption option = go.Option();
                        if (option != null)
                        {
                            if (option.Index == counti)
                                count = optCount.CurrentValue;
                            else if (option.Index == rotInd)
                                rotate = optRot.CurrentValue;
                            else if (option.Index == seedi)
                                seed = optSeed.CurrentValue;
                            else if (option.Index == keepZInd)
                                keepZ = keepZOpt.CurrentValue;
                            doc.Views.Redraw();
                            // Each option change rebuilds the transforms through ref, so the
                            // preview showing when the user accepts is exactly what gets
                            // committed; a failed rebuild here only prints a message and keeps the
                            // loop going.
                            _ = UpdatePreview(doc,rotate, keepZ,count, boundingBox, geoms, surface, mesh, seed, ref transforms);

                        }
                        break;

                    // Accepting with no input leaves the switch, and the check after it ends the
                    // loop, which commits the copies.
                    case GetResult.Nothing:
                        break;

                    // Any other result, such as Escape, discards the preview and cancels without
                    // adding objects.
                    default:
                        optCount.Dispose();
                        optRot.Dispose();
                        keepZOpt.Dispose();
                        optSeed.Dispose();
                        go.Dispose();
                        preview.Clear();
                        preview.Enabled = false;
                        return Result.Cancel;
                }

                if (res != GetResult.Option) break;
            }
            Settings.SetInteger(Strings.ScatterCountSettingKey(), count);
            Settings.SetBool(Strings.ScatterRotateSettingKey(), rotate);
            Settings.SetBool(Strings.ScatterKeepZSettingKey(), keepZ);
            AddTransformedCopies(doc,transforms, oas);
            optCount.Dispose();
            optRot.Dispose();
            keepZOpt.Dispose();
            optSeed.Dispose();
            go.Dispose();
            preview.Clear();
            preview.Enabled = false;
            return Result.Success;
        }
        /// <summary>
        /// Commits the scatter by copying every source object once per transform, in the order the
        /// transforms were generated.
        /// </summary>
        void AddTransformedCopies(RhinoDoc doc, List<Transform> transforms,List<ObjectAttributes> oas)
        {
            _ = doc.Groups.Add();
            foreach (Transform transform in transforms)
            {
                int newGroup = -1;
                // With several source objects, each placement gets its own new group so its
                // members move together; a single object keeps whatever groups its attributes
                // already list.
                if (oas.Count > 1) newGroup = doc.Groups.Add();
                foreach (ObjectAttributes oa in oas)
                {
                    // Passing false keeps the original in place and returns the id of the
                    // transformed copy, whose attributes are then replaced by the duplicate.
                    Guid id = doc.Objects.Transform(oa.ObjectId, transform, false);
                    ObjectAttributes newOa = oa.Duplicate();
                    if (newGroup != -1)
                    {
                        newOa.RemoveFromAllGroups();
                        newOa.AddToGroup(newGroup);
                    }
                    _ = doc.Objects.ModifyAttributes(id, newOa, quiet: true);
                }
            }

        }
        /// <summary>
        /// Adds the untransformed geometry and, if the conduit accepts it, one transformed
        /// duplicate per transform; the return value tells whether the conduit took the original.
        /// </summary>
        bool PreviewGeometry(GeometryBase geometry, List<Transform> transforms)
        {
            if (preview.Add(geometry))
            {
                foreach (Transform transform in transforms)
                {
                    GeometryBase geom = geometry.Duplicate();
                    _ = geom.Transform(transform);
                    preview.Add(geom);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Regenerates the transforms from the current option values and redraws the preview. It
        /// prints a message and returns false when none of the source geometry could be added to
        /// the preview; the transforms are replaced through ref even then.
        /// </summary>
        bool UpdatePreview(RhinoDoc doc, bool rotate, bool keepZAxis, int count, BoundingBox boundingBox, List<GeometryBase> geoms, Brep surface, Mesh mesh, int seed, ref List<Transform> transforms)
        {
            preview.Clear();
            bool anySolution = false;
            // The Brep path is taken whenever a surface exists; otherwise the mesh built or picked
            // by RunCommand is used.
            if (surface != null) transforms = GetTransforms(rotate, keepZAxis, count, boundingBox.PointAt(0.5, 0.5, 0), surface, seed);
            else transforms = GetTransforms(rotate, keepZAxis, count, boundingBox.PointAt(0.5, 0.5, 0), mesh, seed);
            foreach (GeometryBase geometry in geoms)
            {
                // Block instances are expanded into their world-placed member geometry so the
                // preview can draw each piece, while the copies committed later transform the
                // block instance itself.
                if (geometry.ObjectType == ObjectType.InstanceReference)
                {
                    InstanceReferenceGeometry geomRef = geometry as InstanceReferenceGeometry;
                    InstanceDefinition definition = doc.InstanceDefinitions.FindId(geomRef.ParentIdefId);
                    List<GeometryBase> geosNew = new List<GeometryBase>();
                    GetGeosFromInstance(doc, definition, geomRef.Xform, ref geosNew);
                    foreach (GeometryBase geo in geosNew)
                    {
                        bool res = PreviewGeometry(geo, transforms);
                        anySolution |= res;
                    }
                    continue;
                }
                anySolution |= PreviewGeometry(geometry, transforms);
            }
            doc.Views.Redraw();
            if (!anySolution)
            {
                RhinoApp.WriteLine(Strings.ScatterNoPlacementFound());
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the curve itself as a polyline when it already is one; otherwise it samples the
        /// curve with a tolerance tied to its shortest control-polygon edge. Example: control
        /// points spaced 2, 5 and 3 apart give a shortest edge of 2, so the chord tolerance and the
        /// minimum segment length are both 0.2. A null curve gives null.
        /// </summary>
        public static Polyline CastCurveToPolyline(Curve curve)
        {
            if (curve == null)
            {
                return null;
            }

            if (!curve.TryGetPolyline(out Polyline polyline))
            {
                // Holds squared distances until the single square root below, so no root is taken
                // per edge.
                double minLength = double.MaxValue;
                Polyline polyNurbs = curve.ToNurbsCurve().ToNurbsCurve().Points.ControlPolygon();
                for (int i = 1; i < polyNurbs.Count; i++)
                {
                    double distanceSqr = polyNurbs[i].DistanceToSquared(polyNurbs[i - 1]);
                    if (distanceSqr < minLength) minLength = distanceSqr;
                }
                minLength = Math.Sqrt(minLength);
                // The polyline curve from ToPolyline is read back as a Polyline through its
                // control points, which are its vertices.
                polyline = curve.ToPolyline(minLength * 0.1, AngleTolerance, minLength * 0.1, 0).ToNurbsCurve().Points.ControlPolygon();
                // If the sampled result of a closed curve does not end where it starts, copying
                // the first vertex to the last keeps it closed for Mesh.CreateFromClosedPolyline.
                if (curve.IsClosed && !polyline.IsClosed)
                {
                    polyline.Last = polyline.First;
                }
            }
            return polyline;
        }
        /// <summary>
        /// Collects world-space copies of every non-block object inside a block definition,
        /// recursing into nested blocks. A nested block's transform is the outer transform times
        /// the reference's own, so the inner placement is applied first and the outer one last.
        /// </summary>
        public static void GetGeosFromInstance(RhinoDoc doc, InstanceDefinition definition, Transform transform, ref List<GeometryBase> geos)
        {
            foreach (RhinoObject rhObj in definition.GetObjects())
            {
                if (rhObj.ObjectType == ObjectType.InstanceReference)
                {
                    InstanceReferenceGeometry geomRef = rhObj.Geometry as InstanceReferenceGeometry;
                    InstanceDefinition nestedDefinition = doc.InstanceDefinitions.FindId(geomRef.ParentIdefId);
                    GetGeosFromInstance(doc, nestedDefinition, transform * geomRef.Xform, ref geos);
                    continue;
                }
                GeometryBase geo = rhObj.DuplicateGeometry();
                _ = geo.Transform(transform);
                geos.Add(geo);
            }
        }
        /// <summary>
        /// Returns up to count transforms, each taking a copy of the world XY plane, centred on
        /// from and optionally rotated, onto a random point of the mesh. The same seed, mesh, count
        /// and flags give the same transforms. The mesh passed in is triangulated, culled and
        /// compacted in place.
        /// </summary>
        public static List<Transform> GetTransforms(bool rotate, bool keepZAxis, int count, Point3d from, Mesh mesh, int seed)
        {
            Random random = new Random(seed);
            var transforms = new List<Transform>();

            // Faces must be triangles because the area and sampling steps below read only corners
            // A, B and C.
            mesh.Faces.ConvertQuadsToTriangles();
            _ = mesh.Faces.CullDegenerateFaces();
            mesh.Compact();
            List<double> facesArea = new List<double>();
            int numFaces = mesh.Faces.Count;

            for (int i = 0; i < numFaces; i++)
            {
                Point3d corner1 = mesh.Vertices[mesh.Faces[i].A];
                Point3d corner2 = mesh.Vertices[mesh.Faces[i].B];
                Point3d corner3 = mesh.Vertices[mesh.Faces[i].C];
                Vector3d cross = Vector3d.CrossProduct(corner1 - corner2, corner3 - corner2);
                // Half the cross-product length is the triangle area; corners (0,0,0), (1,0,0) and
                // (0,1,0) give a cross product of length 1 and an area of 0.5.
                facesArea.Add(0.5 * cross.Length);
            }

            List<Plane> planes = new List<Plane>();

            // Each placement stands for an equal share of the mesh area; a mesh of area 6 with a
            // count of 3 gives 2 per placement.
            double areaPerInstance = AreaMassProperties.Compute(mesh, true, false, false, false).Area / count;
            double accumulate = 0;

            int[] facesId = Enumerable.Range(0, numFaces).ToArray();

            // Swaps numFaces random pairs, so the order in which faces add planes to the list
            // depends on the seed.
            for (int i = 0; i < numFaces; i++)
            {
                int swapPos1 = random.Next(numFaces);
                int swapPos2 = random.Next(numFaces);
                int tmp = facesId[swapPos2];
                facesId[swapPos2] = facesId[swapPos1];
                facesId[swapPos1] = tmp;
            }
            foreach (int faceId in facesId)
            {
                // Leftover area carries between faces, so small faces still receive placements
                // once their accumulated share reaches a whole one. With 2 per placement and faces
                // of 1.5, 1.5 and 3 in visit order, the first gets 0 (carry 1.5), the second gets
                // floor(3/2) = 1 (carry 1) and the third gets floor(4/2) = 2 (carry 0), three in
                // all.
                double numInstance = Math.Floor((facesArea[faceId] + accumulate) / areaPerInstance);

                for (int j = 0; j < numInstance; j++)
                {
                    // hack to increase probability to 
                    // concentrate instances at the vertices of faces
                    double tOne = Math.Pow(random.NextDouble(), 1.5);
                    double tTwo = Math.Pow(random.NextDouble(), 1.5);
                    double tThree = Math.Pow(random.NextDouble(), 1.5);
                    // Dividing by the sum turns the three weights into barycentric coordinates
                    // that add up to 1, so the point lies on the triangle; the fourth weight is 0
                    // because the faces are triangles.
                    double normTFactor = 1 / (tOne + tTwo + tThree);
                    tOne *= normTFactor;
                    tTwo *= normTFactor;
                    tThree *= normTFactor;

                    Vector3d normal;
                    // With keepZAxis, every plane points up world Z instead of following the face
                    // normal.
                    if (keepZAxis)
                    {
                        normal = Vector3d.ZAxis;
                    }
                    else
                    {
                        normal = mesh.NormalAt(faceId, tOne, tTwo, tThree, 0d);
                    }
                    Point3d origin = mesh.PointAt(faceId, tOne, tTwo, tThree, 0d);
                    planes.Add(new Plane(origin, normal));
                }
                accumulate += facesArea[faceId] - (numInstance * areaPerInstance);
            }
            // if planes are less than count param
            // then takes all the planes
            count = Math.Min(planes.Count, count);

            // Only the first count planes in visit order are used; rotation angles are drawn after
            // all sampling, so the same seed gives the same positions whether or not rotate is on.
            for (int i = 0; i < count; i++)
            {
                Plane plane = Plane.WorldXY;
                if (rotate)
                {
                    // A random angle from 0 to just under 6.28 radians about world Z.
                    plane.Rotate(6.28 * random.NextDouble(), Vector3d.ZAxis);
                }
                // Moving the origin to from makes PlaneToPlane carry the anchor point onto the
                // sampled point, with local Z along the sampled plane's normal.
                plane.Origin = from;
                transforms.Add(Transform.PlaneToPlane(plane, planes[i]));
            }
            return transforms;
        }
        /// <summary>
        /// Meshes the Brep with render-quality settings, joins the pieces into one mesh and
        /// delegates, so Brep targets use the same area-weighted sampling.
        /// </summary>
        public static List<Transform> GetTransforms(bool rotate, bool keepZAxis, int count, Point3d from, Brep brep, int seed)
        {
            Mesh[] meshes = Mesh.CreateFromBrep(brep, MeshingParameters.QualityRenderMesh);
            Mesh mesh = new Mesh();
            mesh.Append(meshes);
            return GetTransforms(rotate, keepZAxis, count, from, mesh, seed);
        }
        /// <summary>
        /// Draws count frames by passing two random values from [0, 1) directly as u and v, then
        /// builds the transforms the same way as the mesh overload; keepZAxis replaces only the
        /// frame's Z axis.
        /// </summary>
        public static List<Transform> GetTransforms(bool rotate, bool keepZAxis, int count, Point3d from, Surface surface, int seed)
        {
            Random random = new Random(seed);
            var transforms = new List<Transform>();
            var planes = new List<Plane>();
            for (int i = 0; i < count; i++)
            {
                _ = surface.FrameAt(random.NextDouble(), random.NextDouble(), out Plane p);
                if (keepZAxis) p.ZAxis = Vector3d.ZAxis;
                planes.Add(p);
            }
            for (int i = 0; i < count; i++)
            {
                Plane plane = Plane.WorldXY;
                if (rotate)
                {
                    plane.Rotate(6.28 * random.NextDouble(), Vector3d.ZAxis);
                }
                plane.Origin = from;
                transforms.Add(Transform.PlaneToPlane(plane, planes[i]));
            }
            return transforms;
        }
        /// <summary>
        /// Gathers every member of every group the picked object belongs to, each only once; the
        /// parallel id list is used to skip members shared by overlapping groups. An ungrouped
        /// object yields two empty lists.
        /// </summary>
        public static void GetGroupMembers(RhinoDoc doc, ObjRef objRef,
        out List<RhinoObject> groupMembers,
        out List<Guid> guids)
        {
            groupMembers = new List<RhinoObject>();
            guids = new List<Guid>();
            int[] groupIndices = objRef.Object().GetGroupList();

            if (groupIndices != null)
                foreach (int id in groupIndices)
                    foreach (RhinoObject rhObj in doc.Groups.GroupMembers(id))
                        if (!guids.Contains(rhObj.Id))
                        {
                            guids.Add(rhObj.Id);
                            groupMembers.Add(rhObj);
                        }
        }
    }
}
