/*
 * Saves the current edit session and leaves it. With no session it prints a message and returns
 * Nothing. Otherwise it records usage and maps the boolean from SaveAndExit to Success or Failure.
 */
using System;
using Rhino;
using Rhino.Commands;

namespace AlnoNor.Commands.EditorCommands
{
    /// <summary>
    /// 블록 변경사항 저장
    /// </summary>
    [CommandStyle(Style.DoNotRepeat | Style.NotUndoable)]
    public class BlockSaveCommand : Command
    {
        private static BlockSaveCommand _instance;

        public BlockSaveCommand()
        {
            Instance = this;
        }

        /// <summary>
        /// The only instance of the BlockSaveCommand command.
        /// </summary>
        public static BlockSaveCommand Instance
        {
            get => _instance;
            private set => _instance = value;
        }

        public override string EnglishName => Strings.BlockSaveName();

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
                UsageReporter.Record(UsageId.BlockSave);

                // A false return is passed to Rhino as Failure, and this command prints nothing of
                // its own in that case.
                if (session.SaveAndExit()) return Result.Success;
                return Result.Failure;
            }
        }

        public override Guid Id => new Guid(Strings.BlockSaveId());
    }
}
