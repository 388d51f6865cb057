/*
 * Remembers the selected curves, surfaces, extrusions and breps as container regions; SelFilter,
 * an override of the SelCommand base, then accepts objects whose bounding-box centre lies inside
 * any of them. RunCommand replaces the region list and clears the selection, and SelFilter reads
 * that list on each test, so the regions stay in effect until the command runs again. When it is
 * built, ContainerRegion chooses one of three tests: point inside a solid, a ray along a fitted
 * plane's normal hitting a closed surface, or containment in a closed curve flattened onto its
 * fitted plane.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlnoNor.Commands.BelvoRix
{
    [CommandStyle(Style.Transparent)]
    public class SelContain : SelCommand
    {
        static SelContain instance;

        /// <summary>
        /// Built by RunCommand from the selection at that time and kept between runs; each entry
        /// remembers its source id so an object is never counted as inside itself.
        /// </summary>
        private readonly List<ContainerRegion> regions = new List<ContainerRegion>();

        public override Guid Id { get => new Guid(Strings.SelContainId()); }
        public static SelContain Instance
        {
            get => instance;
            private set => instance = value;
        }
        public override string EnglishName => Strings.SelContainName();

        public SelContain()
        {
            Instance = this;
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record((UsageId)220);
            regions.Clear();

            // Unsupported types, such as meshes, are skipped before the selection is cleared.
            foreach (RhinoObject rhObj in doc.Objects.GetSelectedObjects(false, false).Where(IsSupported))
                regions.Add(new ContainerRegion(rhObj));
            doc.Objects.UnselectAll();
            return Result.Success;
        }

        private bool IsSupported(RhinoObject rhinoObject)
        {
            switch (rhinoObject.ObjectType)
            {
                case ObjectType.Curve:
                case ObjectType.Surface:
                case ObjectType.Brep:
                case ObjectType.Extrusion:
                    return true;
            }
            return false;
        }
        protected override bool SelFilter(RhinoObject rhObj)
        {
            // Only the centre of the object's tight bounding box is tested, so an object counts as
            // contained when that single point is inside, even if parts of it stick out.
            Point3d cen = rhObj.Geometry.GetBoundingBox(true).Center;
            foreach (ContainerRegion item in regions)
            {
                if (!item.IsSame(rhObj) && item.Contains(cen)) return true;
            }
            return false;
        }
        /// <summary>
        /// With isSolid set, the brep is used; with isClosedSurface set, the brep and the plane are
        /// used; with neither set, the curve and the plane are used. A region that could not be
        /// built stays invalid, and Contains returns false for it.
        /// </summary>
        class ContainerRegion
        {
            readonly Guid id;
            bool isSolid, isClosedSurface;

            Plane plane;
            readonly Brep brep;
            Curve curve;

            public bool IsSame(RhinoObject rhinoObject) => rhinoObject.Id == id;

            /// <summary>
            /// Checks that the fields the current mode needs were set; the early returns, a
            /// non-solid extrusion and a multi-face open brep all leave this false.
            /// </summary>
            public bool IsValid
            {
                get
                {
                    if (isSolid) return brep != null;
                    else if (isClosedSurface) return brep != null && plane.IsValid;
                    else return plane.IsValid && curve != null;
                }
            }

            public ContainerRegion(RhinoObject rhinoObject)
            {
                id = rhinoObject.Id;

                switch (rhinoObject.ObjectType)
                {
                    case ObjectType.Curve:
                        if (rhinoObject.Geometry is Curve c) SetCurve(c);
                        else return;
                        isSolid = false;

                        break;

                    case ObjectType.Surface:
                        if (rhinoObject.Geometry is Surface srf)
                        {
                            // A surface closed in either direction is tested with rays against a
                            // plane fitted to its four domain corners; any other open surface is
                            // reduced to its first boundary loop.
                            if (srf.IsSolid)
                            {
                                brep = srf.ToBrep();
                                isSolid = true;
                            }
                            else if (srf.IsClosed(0) || srf.IsClosed(1))
                            {
                                isClosedSurface = true;
                                Interval uDom = srf.Domain(0);
                                Interval vDom = srf.Domain(1);


                                if (Plane.FitPlaneToPoints(new[] {
                                    srf.PointAt(uDom.T0,vDom.T0),
                                    srf.PointAt(uDom.T1,vDom.T1),
                                    srf.PointAt(uDom.T0,vDom.T1),
                                    srf.PointAt(uDom.T1,vDom.T0)
                                }, out plane) == PlaneFitResult.Failure)
                                {
                                    plane = Plane.Unset;
                                    return;
                                }
                                brep = srf.ToBrep();
                                isSolid = false;
                            }
                            else SetCurve(srf.ToBrep().Loops[0].To3dCurve());
                        }

                        break;

                    case ObjectType.Extrusion:
                        if (rhinoObject.Geometry is Extrusion ext)
                        {
                            // Only solid extrusions are kept; an open extrusion leaves the region
                            // invalid.
                            if (ext.IsSolid)
                            {
                                brep = ext.ToBrep();
                                isSolid = true;
                            }
                            else return;
                        }
                        break;

                    case ObjectType.Brep:

                        if (rhinoObject.Geometry is Brep brepGeometry)
                        {
                            if (brepGeometry.IsSolid)
                            {
                                brep = brepGeometry;
                                isSolid = true;
                            }
                            else if (brepGeometry.Surfaces.Count == 1)
                            {
                                // A single-face brep with one loop is handled as its outline
                                // curve; with more loops it uses the closed-surface plane and ray
                                // test.
                                if (brepGeometry.Loops.Count == 1)
                                {
                                    SetCurve(brepGeometry.Loops[0].To3dCurve());
                                    return;
                                }

                                Surface s = brepGeometry.Surfaces[0];
                                isClosedSurface = true;
                                Interval uDom = s.Domain(0);
                                Interval vDom = s.Domain(1);

                                if (Plane.FitPlaneToPoints(new[] {
                                    s.PointAt(uDom.T0,vDom.T0),
                                    s.PointAt(uDom.T1,vDom.T1),
                                    s.PointAt(uDom.T0,vDom.T1),
                                     s.PointAt(uDom.T1,vDom.T0)
                                }, out plane) == PlaneFitResult.Failure)
                                {
                                    plane = Plane.Unset;
                                    return;
                                }
                                brep = brepGeometry;
                                isSolid = false;
                            }
                        }
                        break;
                }
            }

            /// <summary>
            /// Accepts only a closed curve whose control points can be fitted by a plane and
            /// projects it onto that plane in place, so Contains works in two dimensions. Otherwise
            /// the plane becomes Unset and the region is invalid.
            /// </summary>
            private void SetCurve(Curve c)
            {
                if (c == null || !c.IsClosed || Plane.FitPlaneToPoints(c.ToNurbsCurve().Points.ControlPolygon(), out plane) == PlaneFitResult.Failure)
                {
                    plane = Plane.Unset;
                    return;
                }

                Transform transform = Transform.PlanarProjection(plane);
                c.Transform(transform);
                curve = c;
                isSolid = false;
                isClosedSurface = false;
            }

            public bool Contains(Point3d pt3d)
            {
                if (IsValid)
                {
                    // Because strict containment is off, points within the 0.00001 tolerance of
                    // the boundary also count as inside.
                    if (isSolid) return brep.IsPointInside(pt3d, 0.00001, false);
                    else if (isClosedSurface)
                    {
                        // The first ray starts one unit along the normal above the point and
                        // points down; the second starts at the point and points up. Together they
                        // cover the whole line along the normal, so the point counts when the
                        // surface crosses that line on either side.
                        Ray3d ray = new Ray3d(pt3d + plane.Normal, -plane.Normal);
                        GeometryBase[] gBases = new[] { brep };

                        if (Intersection.RayShoot(ray, gBases, 1).Length > 0) return true;

                        ray = new Ray3d(pt3d, plane.Normal);
                        return Intersection.RayShoot(ray, gBases, 1).Length > 0;
                    }
                    else
                    {
                        // Points on the curve count as inside, along with interior points.
                        var containment = curve.Contains(pt3d, plane, 0.00001);
                        return containment == PointContainment.Inside
                            || containment == PointContainment.Coincident;
                    }
                }
                return false;
            }
        }
    }
}
