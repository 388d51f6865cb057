#pragma warning disable RECS0017
using AlnoNor;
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
                봎 con = new 봎(doc, "CurveToColumns", this, true,true);
                con.뵊("ProfilePlane", true, "CurveFrame", "CPlane");
                con.뵊("Thickness", true, "Pick", "CPlaneY");
                con.뵊("PickWith", true, "Curve", "Line");
                con.뵊();

                var flgOneLine = con.뵊("ProfilePlane");
                var fgl3dm = con.뵊("Thickness");
                var flgInCp = con.뵊("PickWith");

                con.Dispose();

                Line line;
                Curve pickcurve = null;

                if (!fgl3dm)
                {
                    if (flgInCp)
                    {
                        result = RhinoGet.GetLine(out line);
                        pickcurve = null;
                        if (result != Result.Success) return result;
                    }
                    else
                    {
                        result = RhinoGet.GetOneObject("Select Curve", false, ObjectType.Curve, out ObjRef o);

                        line = Line.Unset; 
                        if (result == Result.Success)
                        {
                            pickcurve = o.Curve();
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
                    Curve curve2 = objref.Curve();
                    Plane item = GetPlane(doc, curve2, pickcurve, line, flgOneLine, fgl3dm, flgInCp);
                    curves.Add(curve2);
                    planes.Add(item);
                }

                columnHeight = curves[0].GetLength() / 10.0;
                
                // columnHeight and columnThickness are the same val
                columnThickness = columnHeight;
                봎 con2 = new 봎(doc, "Actions", this, true, true);
                con2.AddDouble("ColumnHeight", columnHeight, 0.0,
                    double.NaN);
                con2.AddDouble("ColumnThickness", columnThickness,
                    0.0, double.NaN);
                con2.Changed += getOptions;
                var con2Result = con2.뵊();
                con2.Dispose();
                if (con2Result == GetResult.Cancel) return Result.Cancel;

                List<Brep> solids = GetSolids();
                foreach (var t in solids)
                {
                    doc.Objects.AddBrep(t);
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
                Brep[] b = Brep.CreateFromSweep(curves[i], rect, false, 0.001);
                solids.AddRange(b);
            }

            // Close Brep
            for (int i = 0; i < solids.Count; i++)
            {
                solids[i] = solids[i].CapPlanarHoles(0.0001);
            }

            return solids;
        }

        void getOptions(RhinoDoc doc, 봎 con, PreviewConduit conclass)
        {
            columnHeight = con.GetDouble("ColumnHeight");
            columnThickness = con.GetDouble("ColumnThickness");
            var solids = GetSolids();
            foreach (Brep solid in solids)
            {
                conclass.Add(solid);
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
        /// <param name="curve1">The curve to be swept</param>
        /// <param name="curve2">
        /// This describes the column thickness in rotation invariant columns
        /// </param>
        /// <param name="line">This describes the column thickness in rotation variant columns</param>
        /// <param name="cplane">if true: uses the construction plane rotation for the columns</param>
        /// <param name="isRotInvariantCol">
        /// if true: The columns are oriented according
        /// to the curve directions and curve2 describes its thickness
        /// </param>
        /// <param name="isOneLine">If true: uses line to describe the thickness of the column</param>
        /// <returns>
        /// The plane where the curve will be swept at
        /// </returns>
        Plane GetPlane(RhinoDoc doc, Curve curve1, Curve curve2, Line line, bool cplane,
            bool isRotInvariantCol, bool isOneLine)
        {
            var cplaneresult = doc.Views.ActiveView.ActiveViewport.ConstructionPlane();
            Plane frame;

            if (cplane)
            {
                frame = cplaneresult;
                frame.Origin = curve1.PointAtStart;
            }
            else
            {
                curve1.PerpendicularFrameAt(curve1.Domain.T0, out frame);
            }

            if (isRotInvariantCol)
            {
                if (!cplane)
                {
                    var yAxis = cplaneresult.YAxis;
                    var transform = Transform.PlanarProjection(frame);
                    yAxis.Transform(transform);
                    if (!yAxis.IsTiny())
                    {
                        var yAxis2 = Vector3d.CrossProduct(yAxis, frame.Normal);
                        frame = new Plane(frame.Origin, yAxis2, yAxis);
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
                    curve2.ClosestPoint(frame.Origin, out var cu);
                    thicknDir = curve2.TangentAt(cu);
                    thicknDir.Rotate(System.Math.PI / 2, frame.Normal);
                }

                thicknDir.Transform(Transform.PlanarProjection(frame));

                if (!thicknDir.IsTiny())
                {
                    Vector3d yAxis2 = Vector3d.CrossProduct(thicknDir, frame.Normal);
                    frame = new Plane(frame.Origin, yAxis2, thicknDir);
                }
            }

            return frame;
        }
    } /* EndClass */
}
