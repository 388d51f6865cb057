/*
 * Runs the current edit session's remove-objects step. With no session it prints the
 * not-in-session message and returns Nothing without recording usage.
 */
using System;
using Rhino;
using Rhino.Commands;

namespace AlnoNor.Commands.EditorCommands
{
    [CommandStyle(Style.DoNotRepeat | Style.NotUndoable)]
    public class BlockRemoveCommand : Command
    {
        private static BlockRemoveCommand _instance;

        public BlockRemoveCommand()
        {
            Instance = this;
        }

        /// <summary>
        /// The only instance of the BlockRemoveCommand command.
        /// </summary>
        public static BlockRemoveCommand Instance
        {
            get => _instance;
            private set => _instance = value;
        }

        public override string EnglishName => Strings.BlockRemoveName();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            EditSession session = StateStack.Current();

            if (session == null)
            {
                RhinoApp.WriteLine(Messages.NotInEditSession());
                return Result.Nothing;
            }
            else
            {
                // Usage is recorded only when a session exists, and the result is Success whatever
                // the step does.
                UsageReporter.Record(UsageId.BlockRemove);
                session.GetRemoveObjectsStep().Run();
                return Result.Success;
            }
        }

        public override Guid Id => new Guid(Strings.BlockRemoveId());
    }
}
