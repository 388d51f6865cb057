// Stand-in for the host's API (RhinoCommon): display conduits and the arguments of their draw callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.Display
{
    /// <summary>
    /// Draws into the views. An enabled conduit is called at each redraw of the active view, in the order
    /// the conduits were enabled: CalculateBoundingBox, PreDrawObjects, PostDrawObjects, DrawForeground, DrawOverlay.
    /// </summary>
    public class DisplayConduit
    {
        protected DisplayConduit() { }

        public bool Enabled
        {
            get => EnabledList<DisplayConduit>.Items.Contains(this);
            set => EnabledList<DisplayConduit>.Set(this, value);
        }

        protected virtual void CalculateBoundingBox(CalculateBoundingBoxEventArgs e) { }
        protected virtual void PreDrawObjects(DrawEventArgs e) { }
        protected virtual void PostDrawObjects(DrawEventArgs e) { }
        protected virtual void DrawForeground(DrawEventArgs e) { }
        protected virtual void DrawOverlay(DrawEventArgs e) { }

        static readonly string[] phases = { nameof(CalculateBoundingBox), nameof(PreDrawObjects), nameof(PostDrawObjects), nameof(DrawForeground), nameof(DrawOverlay) };

        /// <summary>
        /// Calls every enabled conduit, phase by phase, with one recording pipeline for the viewport.
        /// An exception in a conduit is reported (as Rhino reports it) and the redraw goes on.
        /// </summary>
        internal static DisplayPipeline DrawAll(RhinoViewport viewport)
        {
            var pipeline = new DisplayPipeline(viewport);
            var conduits = EnabledList<DisplayConduit>.Items.ToList();
            var bounds = new CalculateBoundingBoxEventArgs(pipeline);
            var draw = new DrawEventArgs(pipeline);
            foreach (string phase in phases)
                foreach (var conduit in conduits.Where(c => c.Enabled))
                {
                    try
                    {
                        switch (phase)
                        {
                            case nameof(CalculateBoundingBox): conduit.CalculateBoundingBox(bounds); break;
                            case nameof(PreDrawObjects): conduit.PreDrawObjects(draw); break;
                            case nameof(PostDrawObjects): conduit.PostDrawObjects(draw); break;
                            case nameof(DrawForeground): conduit.DrawForeground(draw); break;
                            default: conduit.DrawOverlay(draw); break;
                        }
                    }
                    catch (Exception ex)
                    {
                        RhinoApp.WriteLine($"{conduit.GetType().Name}.{phase} failed: {ex.GetType().Name}: {ex.Message}");
                    }
                }
            return pipeline;
        }
    }

    /// <summary>The enabled instances of a class (display conduits, mouse callbacks), in the order they were enabled.</summary>
    internal static class EnabledList<T>
    {
        internal static readonly List<T> Items = new List<T>();

        internal static void Set(T item, bool enable)
        {
            if (enable == Items.Contains(item)) return;
            if (enable) Items.Add(item);
            else Items.Remove(item);
        }
    }

    public class DrawEventArgs : EventArgs
    {
        /// <summary>Arguments with a fresh recording pipeline for the viewport (used for a GetPoint's dynamic drawing).</summary>
        internal DrawEventArgs(RhinoViewport viewport) : this(new DisplayPipeline(viewport)) { }

        internal DrawEventArgs(DisplayPipeline pipeline) { Display = pipeline; }

        public DisplayPipeline Display { get; }
        public RhinoViewport Viewport => Display.Viewport;
        public RhinoDoc RhinoDoc => Viewport?.ParentView?.Document;
    }

    public class CalculateBoundingBoxEventArgs : DrawEventArgs
    {
        internal CalculateBoundingBoxEventArgs(DisplayPipeline pipeline) : base(pipeline) { }

        public void IncludeBoundingBox(BoundingBox box)
        {
            if (!box.IsValid) return;
            Display.Record($"IncludeBoundingBox {DisplayPipeline.Text(box.Min)} - {DisplayPipeline.Text(box.Max)}");
        }
    }
}
