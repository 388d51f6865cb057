/*
 * Steps through the ways objects outside the current block edit session are shown, using the
 * session's instance mode switch; with no open session it only prints a message.
 */
using System;
using Rhino;
using Rhino.Commands;

namespace AlnoNor.Commands.EditorCommands
{
    /// <summary>
    /// 편집블록 바깥 객체 잠금
    /// </summary>
    [CommandStyle(Style.DoNotRepeat | Style.NotUndoable)]
    public class BlockLockHideOutsideCommand : Command
    {
        /// <summary>
        /// Set by the constructor, so it holds the most recently created command object.
        /// </summary>
        private static BlockLockHideOutsideCommand _instance;

        public BlockLockHideOutsideCommand()
        {
            Instance = this;
        }

        /// <summary>
        /// The only instance of the BlockLockHideOutsideCommand command.
        /// </summary>
        public static BlockLockHideOutsideCommand Instance
        {
            get => _instance;
            private set => _instance = value;
        }

        public override string EnglishName => Strings.BlockLockHideOutsideName();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            EditSession session = StateStack.Current();

            // A null current session means no block is being edited, and nothing changes.
            if (session == null)
            {
                RhinoApp.WriteLine(Messages.NotInEditSession());
                return Result.Nothing;
            }
            else
            {
                UsageReporter.Record(UsageId.BlockLockHideOutside);
                // Each run advances to the next mode, and because the command is marked not
                // undoable, Undo does not revert it.
                session.GetInstanceModeSwitch().CycleMode();
                return Result.Success;
            }
        }

        public override Guid Id => new Guid(Strings.BlockLockHideOutsideId());
    }
}
