#pragma warning disable RECS0017
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using Plane = Rhino.Geometry.Plane;

namespace AlnoNor.Commands.BelvoRix
{
    public class CurveToColumns : Command
    {
        private double columnHeight;

        private double columnThickness;

        private readonly List<Curve> curves = new List<Curve>();
        private readonly List<Plane> planes = new List<Plane>();

        public CurveToColumns()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            Instance = this;
        }

        public static CurveToColumns Instance { 
            get; 
            private set; 
        }

        public override Guid Id => Guid.Parse("AB225FFB-94A5-4F08-88C8-A964F4DD1E2B");

        public override string EnglishName => "CurveToColumns";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record(UsageId.CurveToColumns);
            Result result = RhinoGet.GetMultipleObjects("Select curves", false, new GetObjectGeometryFilter(curveFilter), out ObjRef[] selected);
            if (result == Result.Success)
            {
                OptionGetter options = new OptionGetter(doc, "CurveToColumns", this, true,true);
                options.AddToggle("ProfilePlane", true, "CurveFrame", "CPlane");
                options.AddToggle("Thickness", true, "Pick", "CPlaneY");
                options.AddToggle("PickWith", true, "Curve", "Line");
                options.Get();

                var useCPlane = options.GetBool("ProfilePlane");
                var thicknessAlongCPlaneY = options.GetBool("Thickness");
                var pickWithLine = options.GetBool("PickWith");

                options.Dispose();

                Line line;
                Curve pickcurve = null;

                if (!thicknessAlongCPlaneY)
                {
                    if (pickWithLine)
                    {
                        result = RhinoGet.GetLine(out line);
                        pickcurve = null;
                        if (result != Result.Success) return result;
                    }
                    else
                    {
                        result = RhinoGet.GetOneObject("Select Curve", false, ObjectType.Curve, out ObjRef pickedRef);

                        line = Line.Unset; 
                        if (result == Result.Success)
                        {
                            pickcurve = pickedRef.Curve();
                        }
                        else
                        {
                            return result;
                        }
                    }
                }
                else
                {
                    pickcurve = null;
                    line = Line.Unset;
                }

                curves.Clear();
                planes.Clear();
                foreach (ObjRef objref in selected)
                {
                    Curve curve = objref.Curve();
                    Plane plane = GetPlane(doc, curve, pickcurve, line, useCPlane, thicknessAlongCPlaneY, pickWithLine);
                    curves.Add(curve);
                    planes.Add(plane);
                }

                columnHeight = curves[0].GetLength() / 10.0;
                
                // columnHeight and columnThickness are the same val
                columnThickness = columnHeight;
                OptionGetter sizeOptions = new OptionGetter(doc, "Actions", this, true, true);
                sizeOptions.AddDouble("ColumnHeight", columnHeight, 0.0,
                    double.NaN);
                sizeOptions.AddDouble("ColumnThickness", columnThickness,
                    0.0, double.NaN);
                sizeOptions.Changed += PreviewColumns;
                var sizeResult = sizeOptions.Get();
                sizeOptions.Dispose();
                if (sizeResult == GetResult.Cancel) return Result.Cancel;

                List<Brep> solids = GetSolids();
                foreach (var solid in solids)
                {
                    doc.Objects.AddBrep(solid);
                }
            }

            return result;
        }

        List<Brep> GetSolids()
        {
            var solids = new List<Brep>();
            var Y = new Interval(-columnThickness / 2.0, columnThickness / 2.0);
            var X = new Interval(-columnHeight / 2.0, columnHeight / 2.0);
            for (var i = 0; i < curves.Count; i++)
            {
                if (columnHeight <= 0 || columnThickness <= 0) break;

                var rect = new Rectangle3d(planes[i], X, Y).ToNurbsCurve();
                Brep[] sweeps = Brep.CreateFromSweep(curves[i], rect, false, 0.001);
                solids.AddRange(sweeps);
            }

            // Close Brep
            for (int i = 0; i < solids.Count; i++)
            {
                solids[i] = solids[i].CapPlanarHoles(0.0001);
            }

            return solids;
        }

        void PreviewColumns(RhinoDoc doc, OptionGetter getter, PreviewConduit preview)
        {
            columnHeight = getter.GetDouble("ColumnHeight");
            columnThickness = getter.GetDouble("ColumnThickness");
            var solids = GetSolids();
            foreach (Brep solid in solids)
            {
                preview.Add(solid);
            }
        }

        bool curveFilter(RhinoObject rhinoObject, GeometryBase geometry,
          ComponentIndex geomComponentIndex)
        {
            if (rhinoObject.ObjectType == ObjectType.Curve)
            {
                var crv = geometry as Curve;
                if (crv != null && crv.IsValid)
                {
                    return !crv.IsClosed;
                }
            }

            return false;
        }

        /// <summary>
        /// Calculates the plane to use.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="sweepCurve">The curve to be swept</param>
        /// <param name="thicknessCurve">
        /// This describes the column thickness in rotation invariant columns
        /// </param>
        /// <param name="line">This describes the column thickness in rotation variant columns</param>
        /// <param name="useCPlane">if true: uses the construction plane rotation for the columns</param>
        /// <param name="thicknessAlongCPlaneY">
        /// if true: The columns are oriented according
        /// to the curve directions and the construction plane's Y axis describes its thickness
        /// </param>
        /// <param name="isOneLine">If true: uses line to describe the thickness of the column</param>
        /// <returns>
        /// The plane where the curve will be swept at
        /// </returns>
        Plane GetPlane(RhinoDoc doc, Curve sweepCurve, Curve thicknessCurve, Line line, bool useCPlane,
            bool thicknessAlongCPlaneY, bool isOneLine)
        {
            var cplaneresult = doc.Views.ActiveView.ActiveViewport.ConstructionPlane();
            Plane frame;

            if (useCPlane)
            {
                frame = cplaneresult;
                frame.Origin = sweepCurve.PointAtStart;
            }
            else
            {
                sweepCurve.PerpendicularFrameAt(sweepCurve.Domain.T0, out frame);
            }

            if (thicknessAlongCPlaneY)
            {
                if (!useCPlane)
                {
                    var yAxis = cplaneresult.YAxis;
                    var transform = Transform.PlanarProjection(frame);
                    yAxis.Transform(transform);
                    if (!yAxis.IsTiny())
                    {
                        var xAxis = Vector3d.CrossProduct(yAxis, frame.Normal);
                        frame = new Plane(frame.Origin, xAxis, yAxis);
                    }
                }
            }
            else
            {
                Vector3d thicknDir;
                // Use the given line to define the rotation variance
                if (isOneLine)
                {
                    thicknDir = line.Direction;
                }
                else
                {
                    // Use the second curve to create accurate closest point
                    thicknessCurve.ClosestPoint(frame.Origin, out var closestT);
                    thicknDir = thicknessCurve.TangentAt(closestT);
                    thicknDir.Rotate(System.Math.PI / 2, frame.Normal);
                }

                thicknDir.Transform(Transform.PlanarProjection(frame));

                if (!thicknDir.IsTiny())
                {
                    Vector3d xAxis = Vector3d.CrossProduct(thicknDir, frame.Normal);
                    frame = new Plane(frame.Origin, xAxis, thicknDir);
                }
            }

            return frame;
        }
    } /* EndClass */
}
