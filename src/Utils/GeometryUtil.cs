/*
 * Geometry helpers. Tessellate turns a curve into a Polyline, reusing an existing polyline form or
 * else sampling finely relative to the curve's control points. GetRelatedObjects collects the
 * distinct members of every group that an object belongs to.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Utils
{
    internal static class GeometryUtil
    {
        public const double AngleTolerance = 0.01;

        public static Polyline Tessellate(this Curve curve)
        {
            if (curve == null)
                return null;

            if (!curve.TryGetPolyline(out Polyline polyline))
            {
                // Squared lengths are compared and the root is taken once. A shortest control edge
                // of 2 gives 4, then 2, so the tolerance and the minimum edge length become 0.2.
                double minSegment = double.MaxValue;
                Polyline controlPolygon = curve.ToNurbsCurve().Points.ControlPolygon();
                for (int i = 1; i < controlPolygon.Count; i++)
                {
                    double distance = controlPolygon[i].DistanceToSquared(controlPolygon[i - 1]);
                    if (distance < minSegment)
                        minSegment = distance;
                }
                minSegment = Math.Sqrt(minSegment);
                // The PolylineCurve is read back as a Polyline through its degree-1 control
                // points, which are its vertices.
                polyline = curve.ToPolyline(minSegment * 0.1, AngleTolerance, minSegment * 0.1, 0).ToNurbsCurve().Points.ControlPolygon();
                // Keeps a closed input closed after sampling.
                if (curve.IsClosed && !polyline.IsClosed)
                    polyline.Last = polyline.First;
            }
            return polyline;
        }

        public static void GetRelatedObjects(RhinoDoc doc, ObjRef objRef, out List<RhinoObject> objects, out List<Guid> ids)
        {
            objects = new List<RhinoObject>();
            ids = new List<Guid>();
            int[] groups = objRef.Object().GetGroupList();
            if (groups == null)
                return;
            foreach (int groupIndex in groups)
            {
                foreach (RhinoObject member in doc.Groups.GroupMembers(groupIndex))
                {
                    // The first occurrence wins, so an object that sits in several groups appears
                    // once and the two lists stay index-aligned.
                    if (!ids.Contains(member.Id))
                    {
                        ids.Add(member.Id);
                        objects.Add(member);
                    }
                }
            }
        }
    }
}
