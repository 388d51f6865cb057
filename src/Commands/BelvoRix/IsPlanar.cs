/*
 * Reports whether a chosen curve is planar within an optional tolerance. If it is not, the curve
 * can be flattened onto a plane the user picks. Flattening moves every control point of a NURBS
 * copy onto that plane and then replaces the original object.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;

namespace AlnoNor.Commands.BelvoRix
{
    public class IsPlanar : Command
    {
        private static IsPlanar _instance;

        public IsPlanar()
        {
            _instance = this;
        }

        public override Guid Id => new Guid(LanguageManager.Get(Commands.IsPlanarId));

        public static IsPlanar Instance => _instance;

        public override string EnglishName => LanguageManager.Get(Commands.IsPlanarName);

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            WatermarkManager.ReportUsage(Commands.BelvoRix_IsPlanar);
            var go = new OptionGetter(doc, LanguageManager.Get(Commands.IsPlanarPrompt), this, true, true);
            go.AddDouble(LanguageManager.Get(Commands.IsPlanarToleranceOption), 0, 0, double.NaN);
            go.Get();

            var tolerance = go.GetDouble(LanguageManager.Get(Commands.IsPlanarToleranceOption));
            go.Dispose();

            ObjRef curveRef;

            if (Result.Success == RhinoGet.GetOneObject(LanguageManager.Get(Commands.IsPlanarSelectCurvePrompt), false, ObjectType.Curve, out curveRef))
            {
                var crv = curveRef.Curve();
                bool isPlanar;
                // A tolerance of zero, which is the default, uses the overload that takes no
                // tolerance argument.
                if (tolerance <= 0)
                {
                    isPlanar = crv.IsPlanar();
                }
                else
                {
                    isPlanar = crv.IsPlanar(tolerance);
                }
                RhinoApp.WriteLine(string.Format(LanguageManager.Get(Commands.IsPlanarResultFormat), isPlanar));

                // Only a nonplanar curve leads to the plane prompt. Cancelling that prompt returns
                // Nothing and leaves the curve unchanged.
                if (!isPlanar)
                {
                    Plane plane;
                    if (Result.Success == RhinoGet.GetPlane(out plane))
                    {
                        var nurbsCrv = crv.ToNurbsCurve();
                        // Each control point moves to its closest point on the plane, so (1, 2, 5)
                        // becomes (1, 2, 0) on the world XY plane, and its weight is kept. With
                        // every control point on the plane, the whole curve lies in it.
                        for (int i = 0; i < nurbsCrv.Points.Count; i++)
                        {
                            Point3d controlPoint;
                            nurbsCrv.Points.GetPoint(i, out controlPoint);
                            var weight = nurbsCrv.Points.GetWeight(i);
                            nurbsCrv.Points.SetPoint(i, plane.ClosestPoint(controlPoint), weight);
                        }

                        // Replace keeps the object's id while swapping in the flattened curve.
                        doc.Objects.Replace(curveRef, nurbsCrv);
                    }
                    else
                    {
                        return Result.Nothing;
                    }
                }
            }
            else
            {
                return Result.Nothing;
            }

            return Result.Success;
        }
    }
}
