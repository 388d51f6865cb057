/*
 * Toggles the display of other instances through the current session's instance mode switch.
 */
using System;
using Rhino;
using Rhino.Commands;

namespace AlnoNor.Commands.EditorCommands
{
    [CommandStyle(Style.NotUndoable)]
    public class ShowSameBlockCommand : Command
    {
        public ShowSameBlockCommand()
        {
            Instance = this;
        }

        public override Guid Id => new Guid(Strings.ShowSameBlockId());

        /// <summary>
        /// The only instance of the ShowSameBlockCommand command.
        /// </summary>
        public static ShowSameBlockCommand Instance { get; private set; }

        public override string EnglishName => Strings.ShowSameBlockName();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record(UsageId.ShowSameBlock);
            var session = StateStack.Current();

            // A missing session and a false result from ToggleOtherInstances both give Nothing.
            // Only a true result gives Success.
            if (session?.GetInstanceModeSwitch().ToggleOtherInstances() != true)
            {
                return Result.Nothing;
            }

            return Result.Success;
        }
    }
}
