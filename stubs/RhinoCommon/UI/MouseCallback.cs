// Stand-in for the host's API (RhinoCommon): mouse callbacks. The stand-in has no mouse: the host's Click and
// DoubleClick commands (Rhino.Runtime.HostCommands) raise these events for clicks typed as input lines.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Rhino.Display;

namespace Rhino.UI
{
    public enum MouseButton { None = 0, Left = 1, Right = 2, Middle = 4 }

    public class MouseCallbackEventArgs : CancelEventArgs
    {
        internal MouseCallbackEventArgs(RhinoView view, System.Drawing.Point point, MouseButton button, bool shift, bool ctrl)
        { View = view; ViewportPoint = point; MouseButton = button; ShiftKeyDown = shift; CtrlKeyDown = ctrl; }

        public RhinoView View { get; }
        /// <summary>The point in the viewport's client pixels.</summary>
        public System.Drawing.Point ViewportPoint { get; }
        public MouseButton MouseButton { get; }
        public bool ShiftKeyDown { get; }
        public bool CtrlKeyDown { get; }
    }

    public abstract class MouseCallback
    {
        /// <summary>An enabled callback gets the mouse events of every view.</summary>
        public bool Enabled
        {
            get => EnabledList<MouseCallback>.Items.Contains(this);
            set => EnabledList<MouseCallback>.Set(this, value);
        }

        protected virtual void OnMouseDown(MouseCallbackEventArgs e) { }
        protected virtual void OnEndMouseDown(MouseCallbackEventArgs e) { }
        protected virtual void OnMouseUp(MouseCallbackEventArgs e) { }
        protected virtual void OnEndMouseUp(MouseCallbackEventArgs e) { }
        protected virtual void OnMouseDoubleClick(MouseCallbackEventArgs e) { }

        /// <summary>The callbacks enabled now (a callback may enable or disable others while it runs).</summary>
        internal static IReadOnlyList<MouseCallback> EnabledCallbacks => EnabledList<MouseCallback>.Items.ToList();

        /// <summary>
        /// A click in the view: OnMouseDown then OnEndMouseDown, OnMouseUp then OnEndMouseUp, each on every enabled callback.
        /// As in Rhino, the End events come even when a callback set Cancel (which only cancels Rhino's own handling: the
        /// handler sees it in e.Cancel). Returns whether the mouse down or up was canceled.
        /// </summary>
        internal static bool RaiseClick(RhinoView view, System.Drawing.Point point, MouseButton button, bool shift, bool ctrl)
        {
            var callbacks = EnabledCallbacks;
            var down = new MouseCallbackEventArgs(view, point, button, shift, ctrl);
            foreach (var c in callbacks) c.OnMouseDown(down);
            foreach (var c in callbacks) c.OnEndMouseDown(down);
            var up = new MouseCallbackEventArgs(view, point, button, shift, ctrl);
            foreach (var c in callbacks) c.OnMouseUp(up);
            foreach (var c in callbacks) c.OnEndMouseUp(up);
            return down.Cancel || up.Cancel;
        }

        /// <summary>
        /// A double click in the view: its first click (as RaiseClick), then OnMouseDoubleClick on every enabled callback.
        /// Returns whether the double click's handler set Cancel.
        /// </summary>
        internal static bool RaiseDoubleClick(RhinoView view, System.Drawing.Point point, MouseButton button, bool shift, bool ctrl)
        {
            RaiseClick(view, point, button, shift, ctrl);
            var e = new MouseCallbackEventArgs(view, point, button, shift, ctrl);
            foreach (var c in EnabledCallbacks) c.OnMouseDoubleClick(e);
            return e.Cancel;
        }
    }
}
