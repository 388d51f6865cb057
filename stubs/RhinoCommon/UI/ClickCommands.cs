// The stand-in host's own commands (not RhinoCommon): Click and DoubleClick, the typed stand-ins for mouse clicks
// in the active viewport, passed to the enabled mouse callbacks (Rhino.UI.MouseCallback).
//   Click x,y [Left|Right|Middle] [Shift] [Ctrl]      DoubleClick x,y [Left|Right|Middle] [Shift] [Ctrl]
// x,y are client pixels of the active viewport.
using System;
using System.Globalization;
using Rhino.Commands;
using Rhino.UI;

namespace Rhino.Runtime.HostCommands
{
    abstract class ClickCommandBase : Command
    {
        protected abstract bool Raise(Display.RhinoView view, System.Drawing.Point point, MouseButton button, bool shift, bool ctrl);

        /// <summary>A click is no command to the plug-in: Rhino calls mouse callbacks while no command runs (Command.InCommand() is false).</summary>
        internal override Result Run(RhinoDoc doc) => RunCommand(doc, RunMode.Interactive);

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!ReadPoint(out var point)) return Result.Cancel;
            var button = MouseButton.Left;
            bool shift = false, ctrl = false;
            while (PendingToken() is string token && IsModifier(token))
            {
                Host.Next("Mouse button or key");
                if (Enum.TryParse(token, true, out MouseButton b) && b != MouseButton.None) button = b;
                else if (token.Equals("Shift", StringComparison.OrdinalIgnoreCase)) shift = true;
                else ctrl = true;
            }
            var view = doc.Views.ActiveView;
            if (view == null) { RhinoApp.WriteLine("There is no active view."); return Result.Failure; }
            if (MouseCallback.EnabledCallbacks.Count == 0) RhinoApp.WriteLine("No mouse callback is enabled.");
            else if (Raise(view, point, button, shift, ctrl)) RhinoApp.WriteLine("A mouse callback canceled Rhino's own handling of the click.");
            return Result.Success;
        }

        static bool IsModifier(string token) =>
            token.Equals("Left", StringComparison.OrdinalIgnoreCase) || token.Equals("Right", StringComparison.OrdinalIgnoreCase) ||
            token.Equals("Middle", StringComparison.OrdinalIgnoreCase) || token.Equals("Shift", StringComparison.OrdinalIgnoreCase) ||
            token.Equals("Ctrl", StringComparison.OrdinalIgnoreCase);

        /// <summary>Takes the client point typed as x,y (pixels; decimals are rounded).</summary>
        static bool ReadPoint(out System.Drawing.Point point)
        {
            point = default;
            while (true)
            {
                string token = Host.Next("Client point in the active viewport (x,y)");
                if (token == null) return false;
                var parts = token.Split(',');
                if (parts.Length == 2 &&
                    double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double x) &&
                    double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double y))
                {
                    point = new System.Drawing.Point((int)Math.Round(x), (int)Math.Round(y));
                    return true;
                }
                RhinoApp.WriteLine($"Not a point x,y: {token}");
            }
        }

        /// <summary>The next token when it is already typed (on the command's line): never waits for another line.</summary>
        static string PendingToken()
        {
            var reader = Host.Reader;
            Host.Reader = null;
            try { return Host.Peek(); }
            finally { Host.Reader = reader; }
        }
    }

    [CommandStyle(Style.NotUndoable)]
    sealed class ClickCommand : ClickCommandBase
    {
        public override string EnglishName => "Click";
        public override Guid Id => new Guid("5b0e3c7a-2f64-4d1e-9a8b-71c2d4e6f801");
        protected override bool Raise(Display.RhinoView view, System.Drawing.Point point, MouseButton button, bool shift, bool ctrl) =>
            MouseCallback.RaiseClick(view, point, button, shift, ctrl);
    }

    [CommandStyle(Style.NotUndoable)]
    sealed class DoubleClickCommand : ClickCommandBase
    {
        public override string EnglishName => "DoubleClick";
        public override Guid Id => new Guid("9c4d2a61-8e37-4b5f-a0d9-3f6e1b7c2d02");
        protected override bool Raise(Display.RhinoView view, System.Drawing.Point point, MouseButton button, bool shift, bool ctrl) =>
            MouseCallback.RaiseDoubleClick(view, point, button, shift, ctrl);
    }
}
