// Stand-in for the host's API (RhinoCommon): commands, their styles, results and undo events.
using System;
using System.Linq;
using System.Reflection;
using Rhino.DocObjects;
using Rhino.PlugIns;

namespace Rhino.Commands
{
    public enum Result { Success = 0, Cancel = 1, Nothing = 2, Failure = 3, UnknownCommand = 4, CancelModelessDialog = 5, ExitRhino = 0x0FFFFFFF }

    public enum RunMode { Interactive = 0, Scripted = 1 }

    [Flags]
    public enum Style { None = 0, Hidden = 1, ScriptRunner = 2, Transparent = 4, DoNotRepeat = 8, NotUndoable = 16 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CommandStyleAttribute : Attribute
    {
        public CommandStyleAttribute(Style styles) { Styles = styles; }
        public Style Styles { get; }
    }

    public abstract class Command
    {
        PersistentSettings settings;

        public abstract string EnglishName { get; }
        public abstract Guid Id { get; }
        public PlugIn PlugIn { get; internal set; }

        /// <summary>The command's settings, kept while the host runs.</summary>
        public PersistentSettings Settings => settings ??= new PersistentSettings();

        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

        /// <summary>The command that is running, innermost first.</summary>
        internal static Command Current { get; private set; }

        public static bool InCommand() => Current != null;

        public static event EventHandler<UndoRedoEventArgs> UndoRedo;

        internal static void RaiseUndoRedo(UndoRedoEventArgs e) => UndoRedo?.Invoke(null, e);

        internal bool HasStyle(Style style) => (GetType().GetCustomAttribute<CommandStyleAttribute>()?.Styles ?? Style.None).HasFlag(style);

        internal virtual Result Run(RhinoDoc doc)
        {
            var outer = Current;
            Current = this;
            try { return RunCommand(doc, RunMode.Interactive); }
            finally { Current = outer; }
        }
    }

    /// <summary>A selection command: after RunCommand succeeds, the host selects every object that SelFilter accepts.</summary>
    public abstract class SelCommand : Command
    {
        protected abstract bool SelFilter(RhinoObject rhObj);

        internal override Result Run(RhinoDoc doc)
        {
            var result = base.Run(doc);
            if (result != Result.Success) return result;
            var picked = doc.Objects.GetObjectList(new ObjectEnumeratorSettings { LockedObjects = false }).Where(SelFilter).Select(o => o.Id).ToList();
            int count = doc.Objects.Select(picked, true);
            RhinoApp.WriteLine(count == 1 ? "1 object added to selection." : $"{count} objects added to selection.");
            doc.Views.Redraw();
            return result;
        }
    }

    public class CustomUndoEventArgs : EventArgs
    {
        internal CustomUndoEventArgs(RhinoDoc doc, object tag) { Document = doc; Tag = tag; }
        public RhinoDoc Document { get; }
        public object Tag { get; }
    }

    public class UndoRedoEventArgs : EventArgs
    {
        internal UndoRedoEventArgs(Guid commandId) { CommandId = commandId; }
        public Guid CommandId { get; }
        public bool IsBeginRecording { get; internal set; }
    }
}
