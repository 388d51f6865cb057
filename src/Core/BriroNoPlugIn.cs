namespace AlnoNor
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Rhino;
    using Rhino.DocObjects;
    using Rhino.Geometry;

    internal sealed class BriroNoPlugIn
    {
        public static BriroNoPlugIn Instance { get; } = new BriroNoPlugIn();
        public static Guid guid => AlnoNor_Plugin.Instance?.Id ?? Guid.Empty;

        enum Kind { Line, CircleRect, Arc, Polyline, Curve, PolyCurve }

        static RhinoDoc Doc => RhinoDoc.ActiveDoc;
        static IEnumerable<InstanceDefinition> Blocks => Doc?.InstanceDefinitions.GetList(true) ?? Enumerable.Empty<InstanceDefinition>();
        static IEnumerable<Layer> Layers => Doc?.Layers.Where(layer => !layer.IsDeleted) ?? Enumerable.Empty<Layer>();
        static string Text(int count) => count.ToString(CultureInfo.InvariantCulture);
        static int Count(Kind kind) =>
            Doc?.Objects.GetObjectList(ObjectType.Curve).Select(obj => obj.Geometry as Curve).Count(curve => curve != null && KindOf(curve) == kind) ?? 0;

        public string GetBlockCount() => Text(Blocks.Count());
        public string GetBlockName() => string.Join("\n", Blocks.Select(block => block.Name));
        public string GetLayerCount() => Text(Layers.Count());
        public string GetLayerName() => string.Join("\n", Layers.Select(layer => layer.FullPath));
        public string GetLineCount() => Text(Count(Kind.Line));
        public string GetCircleRectCount() => Text(Count(Kind.CircleRect));
        public string GetArcCount() => Text(Count(Kind.Arc));
        public string GetPolylineCount() => Text(Count(Kind.Polyline));
        public int GetCurveCount() => Count(Kind.Curve);
        public int GetPolyCurveCount() => Count(Kind.PolyCurve);

        static Kind KindOf(Curve curve)
        {
            if (curve is LineCurve) return Kind.Line;
            if (curve.TryGetCircle(out _) || IsRectangle(curve)) return Kind.CircleRect;
            if (curve.TryGetArc(out _)) return Kind.Arc;
            if (curve is PolyCurve) return Kind.PolyCurve;
            return curve.TryGetPolyline(out _) ? Kind.Polyline : Kind.Curve;
        }

        static bool IsRectangle(Curve curve)
        {
            if (!curve.TryGetPolyline(out var p) || p.Count != 5 || !p.IsClosed) return false;
            double tolerance = Doc?.ModelAbsoluteTolerance ?? 0.001;
            bool Same(double a, double b) => Math.Abs(a - b) <= tolerance;
            return Same(p[0].DistanceTo(p[1]), p[2].DistanceTo(p[3])) && Same(p[1].DistanceTo(p[2]), p[3].DistanceTo(p[0])) && Same(p[0].DistanceTo(p[2]), p[1].DistanceTo(p[3]));
        }
    }
}
