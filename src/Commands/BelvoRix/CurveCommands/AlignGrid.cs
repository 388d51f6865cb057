using AlnoNor;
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

            봎 con = new 봎(
                doc, 
                "align_grid", 
                this,
                true,
                true
                );
            con.뵊("Plane", true, "CPlane", "WorldXY");
            con.뵊("Objects", true, "MeshesOnly", "MeshesAndBlocks");
            con.AddDouble("distance", 1, 0.0001, 100000);

            con.뵊();

            var worldMode = con.뵊("Plane");
            var alignMode = con.뵊("Objects");
            _interval = con.GetDouble("distance");
            con.Dispose();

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

            if (alignMode) // if pick up objects
            {
                if (RhinoGet.GetMultipleObjects(
                        "align_grid.0",
                        false,
                        ObjectType.AnyObject,
                        out objs) == Result.Success)
                {
                    internalBlocks = objs.Where(e => e.Object().ObjectType == ObjectType.InstanceReference).Where(e =>
                            this.alignBlock(doc, (InstanceReferenceGeometry)e.Geometry())).ToArray();
                    objs = objs.Where(e => e.Object().ObjectType == ObjectType.Mesh).ToArray();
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


            var lst = new List<Guid>();
            var flagMsg = true;

            if (objs != null)
            {
                foreach (var obj in objs)
                {
                    var mesh = obj.Mesh();

                    AlignObjectOnPlane(_plane, ref mesh);
                    doc.Objects.Replace(obj.ObjectId, mesh);

                    lst.Add(obj.ObjectId);
                }
                flagMsg = false;
            }

            if (internalBlocks != null && internalBlocks.Length != 0)
            {
                // Transform this blocks
                // Create new blocks from orgin block
                // Append objects to these blocks
                Dictionary<Guid, int> Dic = new Dictionary<Guid, int>();

                foreach (var item in internalBlocks)
                {
                    var InsRefGeo = item.Geometry() as InstanceReferenceGeometry;
                    var idef = doc.InstanceDefinitions.FindId(InsRefGeo.ParentIdefId);

                    // Create a new block if it not exist in dictionary
                    var newBlockIdex = -999;
                    if (!Dic.ContainsKey(InsRefGeo.ParentIdefId))
                    {
                        // Create New Block
                        var objs1 = new List<Mesh>();
                        var attr1 = new List<ObjectAttributes>();
                        foreach (var j in idef.GetObjects())
                        {
                            attr1.Add(j.Attributes);
                            var mesh = j.Geometry as Mesh;
                            if (mesh != null)
                            {
                                this.AlignObjectOnPlane(Plane.WorldXY, ref mesh);
                                objs1.Add(mesh);
                            }
                        }

                        doc.InstanceDefinitions.ModifyGeometry(idef.Index, objs1, attr1);
                        newBlockIdex = idef.Index;
                        Dic.Add(InsRefGeo.ParentIdefId, newBlockIdex);
                    }
                    else
                    {
                        newBlockIdex = Dic[InsRefGeo.ParentIdefId]; // idex of new block
                    }

                    var newinstancePlane = Plane.WorldXY;
                    newinstancePlane.Transform(InsRefGeo.Xform);

                    var newInstanceOrigin = AlignGridPointOnPlane(newinstancePlane.Origin);
                    var newxDir = AlignGridPointOnPlane(newInstanceOrigin + newinstancePlane.XAxis * Math.Max(_interval, 1));
                    var newyDir = AlignGridPointOnPlane(newInstanceOrigin + newinstancePlane.YAxis * Math.Max(_interval, 1));

                    newinstancePlane = new Plane(newInstanceOrigin, newxDir, newyDir);

                    if (newinstancePlane.IsValid)
                    {
                        lst.Add(doc.Objects.AddInstanceObject(newBlockIdex,
                            Transform.PlaneToPlane(Plane.WorldXY, newinstancePlane), item.Object().Attributes));
                        // delete the original block
                        doc.Objects.Delete(item, true);
                    }
                }

                flagMsg = false;
            }

            doc.Objects.Select(lst);
            if (flagMsg) RhinoApp.WriteLine("align_grid.1");
            return Result.Success;
        }

        /// <summary>
        /// Align mesh to grid
        /// </summary>
        /// <param name="jigPlane"></param>
        /// <param name="geometryBase"></param>
        void AlignObjectOnPlane( Plane jigPlane, ref Mesh geometryBase)
        {
            if (geometryBase == null) return;

            for (int i = 0; i < geometryBase.Vertices.Count; i++)
            {
                geometryBase.Vertices.SetVertex(i, AlignGridPointOnPlane(geometryBase.Vertices[i], jigPlane));
            }
        }


        void AlignObjectOnPlane( Plane jigPlane, ref Curve geometryBase)
        {
            geometryBase.ToNurbsCurve();
        }

        /// <summary>
        /// Align a point to grid of the plane.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        Point3d AlignGridPointOnPlane(Point3d point, Plane p)
        {
            p.RemapToPlaneSpace(point, out Point3d x);
            x.X = Math.Round(x.X / _interval) * _interval;
            x.Y = Math.Round(x.Y / _interval) * _interval;
            x.Z = Math.Round(x.Z / _interval) * _interval;
            return p.PointAt(x.X, x.Y, x.Z);
        }

        Point3d AlignGridPointOnPlane(Point3d point)
        {
            _plane.RemapToPlaneSpace(point, out Point3d x);

            x.X = Math.Round(x.X / _interval) * _interval;
            x.Y = Math.Round(x.Y / _interval) * _interval;
            x.Z = Math.Round(x.Z / _interval) * _interval;
            return _plane.PointAt(x.X, x.Y, x.Z);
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
            _plane.RemapToPlaneSpace(point, out Point3d x);
            x.X = Math.Round(x.X);
            x.Y = Math.Round(x.Y);
            x.Z = Math.Round(x.Z);
            return _plane.PointAt(x.X, x.Y, x.Z);
        }

        bool alignBlock(RhinoDoc doc, InstanceReferenceGeometry obj)
        {
            // Block has scale or non-uniform scale
            var Blend = obj.Xform.IsRigid(0.0000001);
            if (Blend == TransformRigidType.NotRigid)
            {
                return false;
            }

            // Block must hold meshes only
            var idef = doc.InstanceDefinitions.FindId(obj.ParentIdefId);
            return idef.GetObjects().FirstOrDefault(e => e.ObjectType != ObjectType.Mesh) == null;
        }
    }
}
