// Stand-in for the host's API (RhinoCommon): Rhino.Collections.Point3dList and Rhino.Geometry.Polyline.
using System;
using System.Collections;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.Collections
{
    /// <summary>A growable list of points.</summary>
    public class Point3dList : IEnumerable<Point3d>
    {
        internal readonly List<Point3d> Items;
        public Point3dList(int initialCapacity) { Items = new List<Point3d>(Math.Max(0, initialCapacity)); }
        public Point3dList(IEnumerable<Point3d> collection) { Items = new List<Point3d>(collection); }

        public int Count => Items.Count;
        public Point3d this[int index] { get => Items[index]; set => Items[index] = value; }
        public void Add(Point3d item) => Items.Add(item);
        public void Insert(int index, Point3d item) => Items.Insert(index, item);
        public void Clear() => Items.Clear();
        public Point3d First { get => Items[0]; set => Items[0] = value; }
        public Point3d Last { get => Items[Items.Count - 1]; set => Items[Items.Count - 1] = value; }
        public IEnumerator<Point3d> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Rhino.Geometry
{
    /// <summary>An ordered list of points joined by straight segments.</summary>
    public class Polyline : Rhino.Collections.Point3dList
    {
        public Polyline(int initialCapacity) : base(initialCapacity) { }
        public Polyline(IEnumerable<Point3d> collection) : base(collection) { }

        /// <summary>At least 4 points and the last point equals the first.</summary>
        public bool IsClosed => Count >= 4 && Kernel.Same(First, Last);
        public int SegmentCount => Math.Max(0, Count - 1);

        public double Length
        {
            get { double l = 0; for (int i = 1; i < Count; i++) l += this[i - 1].DistanceTo(this[i]); return l; }
        }

        public Line[] GetSegments()
        {
            var lines = new Line[SegmentCount];
            for (int i = 0; i < lines.Length; i++) lines[i] = new Line(this[i], this[i + 1]);
            return lines;
        }

        /// <summary>The parameter (i + s for a point at fraction s of segment i) of the closest point.</summary>
        public double ClosestParameter(Point3d testPoint) => Kernel.ClosestParameter(Items, testPoint);
    }
}
