// Stand-in for the host's API (RhinoCommon): the document's views and named views, and saved viewport projections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    /// <summary>A saved camera and projection of a viewport.</summary>
    public class ViewportInfo
    {
        public ViewportInfo(RhinoViewport rhinoViewport)
        {
            Target = rhinoViewport.CameraTarget;
            Direction = rhinoViewport.CameraDirection;
            Up = rhinoViewport.CameraUp;
            FrustumWidth = rhinoViewport.FrustumWidth;
        }

        internal Point3d Target { get; }
        internal Vector3d Direction { get; }
        internal Vector3d Up { get; }
        internal double FrustumWidth { get; }
    }

    /// <summary>A named view: a name and a saved viewport projection.</summary>
    public class ViewInfo
    {
        internal ViewInfo(string name, ViewportInfo viewport) { Name = name; Viewport = viewport; }
        public string Name { get; }
        public ViewportInfo Viewport { get; }
    }
}

namespace Rhino.DocObjects.Tables
{
    /// <summary>
    /// The standard views Top, Front, Right and Perspective (Perspective active at first). As in Rhino, each construction
    /// plane faces its camera: Front's has X = world X and Y = world Z; Perspective shows a parallel axonometric view.
    /// </summary>
    public class ViewTable : IEnumerable<RhinoView>
    {
        readonly List<RhinoView> views;

        internal ViewTable(RhinoDoc doc)
        {
            var diagonal = new Vector3d(-1, 1, -1);
            views = new List<RhinoView>
            {
                new RhinoView(doc, new RhinoViewport("Top", Plane.WorldXY, -Vector3d.ZAxis, Vector3d.YAxis)),
                new RhinoView(doc, new RhinoViewport("Front", new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.ZAxis), Vector3d.YAxis, Vector3d.ZAxis)),
                new RhinoView(doc, new RhinoViewport("Right", Plane.WorldYZ, -Vector3d.XAxis, Vector3d.ZAxis)),
                new RhinoView(doc, new RhinoViewport("Perspective", Plane.WorldXY, diagonal, Vector3d.ZAxis)),
            };
            ActiveView = views[3];
        }

        public RhinoView ActiveView { get; internal set; }

        public bool RedrawEnabled { get; set; } = true;

        /// <summary>Redraws the active view (when redraw is enabled): the enabled conduits draw into it.</summary>
        public void Redraw() => ActiveView.Redraw();

        /// <summary>The view whose viewport has this name (case ignored).</summary>
        internal RhinoView Find(string viewportName) =>
            views.FirstOrDefault(v => string.Equals(v.MainViewport.Name, viewportName, StringComparison.OrdinalIgnoreCase));

        internal RhinoViewport FindViewport(Guid viewportId) => views.Select(v => v.MainViewport).FirstOrDefault(vp => vp.Id == viewportId);

        public IEnumerator<RhinoView> GetEnumerator() => views.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Named views: viewport projections saved under a name.</summary>
    public class NamedViewTable
    {
        readonly RhinoDoc doc;
        readonly List<ViewInfo> items = new List<ViewInfo>();

        internal NamedViewTable(RhinoDoc doc) { this.doc = doc; }

        public int Count => items.Count;
        public ViewInfo this[int index] => index >= 0 && index < items.Count ? items[index] : null;

        /// <summary>The index of the named view (case ignored), or -1.</summary>
        public int FindByName(string name) => items.FindIndex(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>Saves the viewport's projection under the name (replacing a view of that name); -1 when the name is empty or the viewport unknown.</summary>
        public int Add(string name, Guid viewportId)
        {
            var viewport = doc.Views.FindViewport(viewportId);
            if (string.IsNullOrWhiteSpace(name) || viewport == null) return -1;
            var view = new ViewInfo(name, new ViewportInfo(viewport));
            int index = FindByName(name);
            if (index >= 0) Replace(index, view);
            else Insert(index = items.Count, view);
            return index;
        }

        // Each change records its reverse, which records its own reverse again, so that undo and redo both replay.
        void Replace(int index, ViewInfo view)
        {
            var old = items[index];
            items[index] = view;
            doc.RecordUndo("named view", () => Replace(items.IndexOf(view), old));
        }

        void Insert(int index, ViewInfo view)
        {
            items.Insert(index, view);
            doc.RecordUndo("named view", () => Remove(view));
        }

        void Remove(ViewInfo view)
        {
            int index = items.IndexOf(view);
            items.RemoveAt(index);
            doc.RecordUndo("named view", () => Insert(index, view));
        }

        /// <summary>Sets the viewport's camera and projection to the named view's.</summary>
        public bool Restore(int index, RhinoViewport viewport)
        {
            var view = this[index];
            return view != null && viewport != null && viewport.SetViewProjection(view.Viewport, true);
        }
    }
}
