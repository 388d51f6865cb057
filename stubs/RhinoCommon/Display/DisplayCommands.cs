// The stand-in host's own commands for the display, not part of RhinoCommon's API: Redraw (prints what the
// conduits drew), -NamedView (Save and Restore) and SetActiveViewport.
using System;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Rhino.Runtime.HostCommands
{
    /// <summary>Redraws the active view and prints what the conduits drew, one line per draw call.</summary>
    [CommandStyle(Style.NotUndoable)]
    class RedrawCommand : Command
    {
        public override string EnglishName => "Redraw";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0fd15b0001");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var view = doc.Views.ActiveView;
            if (!doc.Views.RedrawEnabled)
            {
                RhinoApp.WriteLine("Redraw is disabled.");
                return Result.Nothing;
            }
            view.Redraw();
            if (view.LastRedraw.Count == 0) RhinoApp.WriteLine($"Nothing was drawn in {view}.");
            foreach (string line in view.LastRedraw) RhinoApp.WriteLine(line);
            return Result.Success;
        }
    }

    /// <summary>
    /// Saves the active viewport's projection under a name, or restores a saved one into it:
    /// Save=name or Save then the name; Restore=name or Restore then the name; Enter ends.
    /// </summary>
    class NamedViewCommand : Command
    {
        public override string EnglishName => "NamedView";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0fd15b0002");

        static string Text(string prompt)
        {
            var gs = new GetString();
            gs.SetCommandPrompt(prompt);
            return gs.Get() == GetResult.String ? gs.StringResult() : null;
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            while (true)
            {
                var gs = new GetString();
                gs.SetCommandPrompt("Named view option ( Save Restore )");
                gs.AcceptNothing(true);
                var r = gs.Get();
                if (r == GetResult.Nothing) return Result.Success;
                if (r != GetResult.String) return Result.Cancel;
                string option = Host.SplitOption(gs.StringResult(), out string name);
                bool save = Host.MatchesName(option, "Save"), restore = Host.MatchesName(option, "Restore");
                if (save == restore)
                {
                    RhinoApp.WriteLine($"Unknown option: {option}");
                    continue;
                }
                name ??= Text(save ? "Name of view to save" : "Name of view to restore");
                if (name == null) return Result.Cancel;
                var viewport = doc.Views.ActiveView.ActiveViewport;
                if (save)
                {
                    int index = doc.NamedViews.Add(name, viewport.Id);
                    RhinoApp.WriteLine(index < 0 ? $"Unable to save named view \"{name}\"." : $"Named view \"{name}\" saved from {viewport.Name}.");
                }
                else if (doc.NamedViews.Restore(doc.NamedViews.FindByName(name), viewport))
                {
                    RhinoApp.WriteLine($"Named view \"{name}\" restored in {viewport.Name}.");
                    doc.Views.Redraw();
                }
                else RhinoApp.WriteLine($"Named view \"{name}\" not found.");
            }
        }
    }

    /// <summary>Makes the view of the named viewport (Top, Front, Right, Perspective) the active view.</summary>
    [CommandStyle(Style.NotUndoable)]
    class SetActiveViewportCommand : Command
    {
        public override string EnglishName => "SetActiveViewport";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0fd15b0003");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var gs = new GetString();
            gs.SetCommandPrompt("Name of viewport to make active");
            if (gs.Get() != GetResult.String) return Result.Cancel;
            var view = doc.Views.Find(gs.StringResult());
            if (view == null)
            {
                RhinoApp.WriteLine($"Viewport \"{gs.StringResult()}\" not found.");
                return Result.Failure;
            }
            doc.Views.ActiveView = view;
            RhinoApp.WriteLine($"Active viewport: {view.ActiveViewport.Name}");
            return Result.Success;
        }
    }
}
