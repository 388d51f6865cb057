// Stand-in for the host's API (RhinoCommon): the ready-made prompts of RhinoGet.
using System.Collections.Generic;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Rhino.Input
{
    public static class RhinoGet
    {
        static Result ToResult(GetResult r) => r switch
        {
            GetResult.Cancel => Result.Cancel,
            GetResult.Nothing => Result.Nothing,
            _ => Result.Success
        };

        static Result GetObjects(GetObject go, bool acceptNothing, int max, out ObjRef[] rhObjects)
        {
            go.AcceptNothing(acceptNothing);
            var r = go.GetMultiple(1, max);
            rhObjects = r == GetResult.Object ? go.Objects() : null;
            return r == GetResult.Object ? Result.Success : ToResult(r);
        }

        public static Result GetMultipleObjects(string prompt, bool acceptNothing, ObjectType filter, out ObjRef[] rhObjects)
        {
            var go = new GetObject { GeometryFilter = filter };
            go.SetCommandPrompt(prompt);
            return GetObjects(go, acceptNothing, 0, out rhObjects);
        }

        public static Result GetMultipleObjects(string prompt, bool acceptNothing, GetObjectGeometryFilter filter, out ObjRef[] rhObjects)
        {
            var go = new GetObject();
            go.SetCommandPrompt(prompt);
            go.SetCustomGeometryFilter(filter);
            return GetObjects(go, acceptNothing, 0, out rhObjects);
        }

        public static Result GetOneObject(string prompt, bool acceptNothing, ObjectType filter, out ObjRef rhObject)
        {
            var go = new GetObject { GeometryFilter = filter };
            go.SetCommandPrompt(prompt);
            var result = GetObjects(go, acceptNothing, 1, out var refs);
            rhObject = refs?.FirstOrDefault();
            return result;
        }

        public static Result GetPoint(string prompt, bool acceptNothing, out Point3d point)
        {
            var gp = new GetPoint();
            gp.SetCommandPrompt(prompt);
            gp.AcceptNothing(acceptNothing);
            var r = gp.Get();
            point = r == GetResult.Point ? gp.Point() : Point3d.Unset;
            return r == GetResult.Point ? Result.Success : ToResult(r);
        }

        static bool Points(string first, string next, int minimum, bool closeOnFirst, out List<Point3d> points)
        {
            points = new List<Point3d>();
            while (true)
            {
                var gp = new GetPoint();
                gp.SetCommandPrompt(points.Count == 0 ? first : next);
                gp.AcceptNothing(points.Count >= minimum);
                var r = gp.Get();
                if (r == GetResult.Nothing) return true;
                if (r != GetResult.Point) return false;
                points.Add(gp.Point());
                if (closeOnFirst && points.Count > 2 && points[points.Count - 1].DistanceTo(points[0]) < 1e-9) return true;
            }
        }

        /// <summary>Start, then further points; Enter ends (typing the start again closes it).</summary>
        public static Result GetPolyline(out Polyline polyline)
        {
            polyline = null;
            if (!Points("Start of polyline", "Next point of polyline. Press Enter when done", 2, true, out var points)) return Result.Cancel;
            polyline = new Polyline(points);
            return Result.Success;
        }

        public static Result GetLine(out Line line)
        {
            line = Line.Unset;
            if (GetPoint("Start of line", false, out var from) != Result.Success) return Result.Cancel;
            if (GetPoint("End of line", false, out var to) != Result.Success) return Result.Cancel;
            line = new Line(from, to);
            return Result.Success;
        }

        /// <summary>A plane by its origin, a point on its X axis and a point on its XY side.</summary>
        public static Result GetPlane(out Plane plane)
        {
            plane = Plane.Unset;
            if (GetPoint("Plane origin", false, out var origin) != Result.Success) return Result.Cancel;
            if (GetPoint("Point on X axis", false, out var x) != Result.Success) return Result.Cancel;
            if (GetPoint("Point on Y side", false, out var y) != Result.Success) return Result.Cancel;
            plane = new Plane(origin, x, y);
            return plane.IsValid ? Result.Success : Result.Failure;
        }
    }
}
