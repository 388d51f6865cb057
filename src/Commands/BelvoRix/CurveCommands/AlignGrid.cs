using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlnoNor.Commands.BelvoRix
{
    public class AlignGrid : Command
    {
        public AlignGrid()
        {
            Instance = this;
        }

        public static AlignGrid Instance { 
            get; 
            private set; 
        }

        public override string EnglishName => "AlignGrid";

        public override Guid Id => Guid.Parse("32F69B7B-6B6A-42B3-B37F-E0FC89C48A30");

        Plane _plane = Plane.WorldXY;
        double _interval = 1.0;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record(UsageId.AlignGrid);

            OptionGetter options = new OptionGetter(
                doc, 
                "align_grid", 
                this,
                true,
                true
                );
            options.AddToggle("Plane", true, "CPlane", "WorldXY");
            options.AddToggle("Objects", true, "MeshesOnly", "MeshesAndBlocks");
            options.AddDouble("distance", 1, 0.0001, 100000);

            options.Get();

            var worldMode = options.GetBool("Plane");
            var includeBlocks = options.GetBool("Objects");
            _interval = options.GetDouble("distance");
            options.Dispose();

            if (worldMode)
            {
                // From world
                _plane = Plane.WorldXY;
            }
            else
            {
                _plane = doc.Views.ActiveView.ActiveViewport.ConstructionPlane();
            }

            ObjRef[] objs = null;
            ObjRef[] internalBlocks = null;
            // Pick objects

            if (includeBlocks) // if pick up objects
            {
                if (RhinoGet.GetMultipleObjects(
                        "align_grid.0",
                        false,
                        ObjectType.AnyObject,
                        out objs) == Result.Success)
                {
                    internalBlocks = objs.Where(objRef => objRef.Object().ObjectType == ObjectType.InstanceReference).Where(objRef =>
                            this.CanAlignBlock(doc, (InstanceReferenceGeometry)objRef.Geometry())).ToArray();
                    objs = objs.Where(objRef => objRef.Object().ObjectType == ObjectType.Mesh).ToArray();
                }
                else
                {
                    objs = null;
                }
            }
            else
            {
                if (RhinoGet.GetMultipleObjects("select objects to align", false, ObjectType.Mesh,
                out objs) != Result.Success) return Result.Nothing;
            }


            var alignedIds = new List<Guid>();
            var nothingAligned = true;

            if (objs != null)
            {
                foreach (var obj in objs)
                {
                    var mesh = obj.Mesh();

                    AlignObjectOnPlane(_plane, ref mesh);
                    doc.Objects.Replace(obj.ObjectId, mesh);

                    alignedIds.Add(obj.ObjectId);
                }
                nothingAligned = false;
            }

            if (internalBlocks != null && internalBlocks.Length != 0)
            {
                // Transform this blocks
                // Create new blocks from orgin block
                // Append objects to these blocks
                Dictionary<Guid, int> alignedDefinitions = new Dictionary<Guid, int>();

                foreach (var item in internalBlocks)
                {
                    var InsRefGeo = item.Geometry() as InstanceReferenceGeometry;
                    var idef = doc.InstanceDefinitions.FindId(InsRefGeo.ParentIdefId);

                    // Create a new block if it not exist in dictionary
                    var definitionIndex = -999;
                    if (!alignedDefinitions.ContainsKey(InsRefGeo.ParentIdefId))
                    {
                        // Create New Block
                        var alignedMeshes = new List<Mesh>();
                        var memberAttributes = new List<ObjectAttributes>();
                        foreach (var member in idef.GetObjects())
                        {
                            memberAttributes.Add(member.Attributes);
                            var mesh = member.Geometry as Mesh;
                            if (mesh != null)
                            {
                                this.AlignObjectOnPlane(Plane.WorldXY, ref mesh);
                                alignedMeshes.Add(mesh);
                            }
                        }

                        doc.InstanceDefinitions.ModifyGeometry(idef.Index, alignedMeshes, memberAttributes);
                        definitionIndex = idef.Index;
                        alignedDefinitions.Add(InsRefGeo.ParentIdefId, definitionIndex);
                    }
                    else
                    {
                        definitionIndex = alignedDefinitions[InsRefGeo.ParentIdefId]; // idex of new block
                    }

                    var newinstancePlane = Plane.WorldXY;
                    newinstancePlane.Transform(InsRefGeo.Xform);

                    var newInstanceOrigin = AlignGridPointOnPlane(newinstancePlane.Origin);
                    var newxDir = AlignGridPointOnPlane(newInstanceOrigin + newinstancePlane.XAxis * Math.Max(_interval, 1));
                    var newyDir = AlignGridPointOnPlane(newInstanceOrigin + newinstancePlane.YAxis * Math.Max(_interval, 1));

                    newinstancePlane = new Plane(newInstanceOrigin, newxDir, newyDir);

                    if (newinstancePlane.IsValid)
                    {
                        alignedIds.Add(doc.Objects.AddInstanceObject(definitionIndex,
                            Transform.PlaneToPlane(Plane.WorldXY, newinstancePlane), item.Object().Attributes));
                        // delete the original block
                        doc.Objects.Delete(item, true);
                    }
                }

                nothingAligned = false;
            }

            doc.Objects.Select(alignedIds);
            if (nothingAligned) RhinoApp.WriteLine("align_grid.1");
            return Result.Success;
        }

        /// <summary>
        /// Align mesh to grid
        /// </summary>
        /// <param name="jigPlane"></param>
        /// <param name="mesh"></param>
        void AlignObjectOnPlane( Plane jigPlane, ref Mesh mesh)
        {
            if (mesh == null) return;

            for (int i = 0; i < mesh.Vertices.Count; i++)
            {
                mesh.Vertices.SetVertex(i, AlignGridPointOnPlane(mesh.Vertices[i], jigPlane));
            }
        }


        void AlignObjectOnPlane( Plane jigPlane, ref Curve curve)
        {
            curve.ToNurbsCurve();
        }

        /// <summary>
        /// Align a point to grid of the plane.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        Point3d AlignGridPointOnPlane(Point3d point, Plane p)
        {
            p.RemapToPlaneSpace(point, out Point3d planePoint);
            planePoint.X = Math.Round(planePoint.X / _interval) * _interval;
            planePoint.Y = Math.Round(planePoint.Y / _interval) * _interval;
            planePoint.Z = Math.Round(planePoint.Z / _interval) * _interval;
            return p.PointAt(planePoint.X, planePoint.Y, planePoint.Z);
        }

        Point3d AlignGridPointOnPlane(Point3d point)
        {
            _plane.RemapToPlaneSpace(point, out Point3d planePoint);

            planePoint.X = Math.Round(planePoint.X / _interval) * _interval;
            planePoint.Y = Math.Round(planePoint.Y / _interval) * _interval;
            planePoint.Z = Math.Round(planePoint.Z / _interval) * _interval;
            return _plane.PointAt(planePoint.X, planePoint.Y, planePoint.Z);
        }

        Point3d AlignGridPoint(Point3d point)
        {
            point.X = Math.Round(point.X / _interval) * _interval;
            point.Y = Math.Round(point.Y / _interval) * _interval;
            point.Z = Math.Round(point.Z / _interval) * _interval;
            return point;
        }

        Point3d AlignPoint(Point3d point)
        {
            _plane.RemapToPlaneSpace(point, out Point3d planePoint);
            planePoint.X = Math.Round(planePoint.X);
            planePoint.Y = Math.Round(planePoint.Y);
            planePoint.Z = Math.Round(planePoint.Z);
            return _plane.PointAt(planePoint.X, planePoint.Y, planePoint.Z);
        }

        bool CanAlignBlock(RhinoDoc doc, InstanceReferenceGeometry obj)
        {
            // Block has scale or non-uniform scale
            var rigidType = obj.Xform.IsRigid(0.0000001);
            if (rigidType == TransformRigidType.NotRigid)
            {
                return false;
            }

            // Block must hold meshes only
            var idef = doc.InstanceDefinitions.FindId(obj.ParentIdefId);
            return idef.GetObjects().FirstOrDefault(member => member.ObjectType != ObjectType.Mesh) == null;
        }
    }
}
