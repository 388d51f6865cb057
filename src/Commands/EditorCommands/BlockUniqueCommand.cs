/*
 * Inside a block edit session, this command turns on the session's creates-new-definition flag. It
 * registers a custom undo event that turns the flag off again, then prints a notice.
 */
using System;
using Rhino;
using Rhino.Commands;

namespace AlnoNor.Commands.EditorCommands
{
    [CommandStyle(Style.DoNotRepeat | Style.NotUndoable)]
    public class BlockUniqueCommand : Command
    {
        public BlockUniqueCommand()
        {
            Instance = this;
        }

        /// <summary>
        /// The only instance of the BlockUniqueCommand command.
        /// </summary>
        public static BlockUniqueCommand Instance { get; private set; }

        public override string EnglishName => Strings.BlockUniqueName();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Only a BlockEditSession qualifies. Any other session type, or none, gets the
            // not-in-session message and Nothing.
            if (StateStack.Current() is Editing.BlockEditSession session)
            {
                UsageReporter.Record(UsageId.BlockUnique);
                session.SetCreatesNewDefinition(true);
                InstanceEditDC.Instance().RequestUpdate();
                using (var undoRecord = new UndoRecords.Record(Strings.MakeBlockUniqueUndoName(), doc))
                {
                    // The session itself is the undo tag, so OnUndo acts on this same session even
                    // if a different one is current by then.
                    doc.AddCustomUndoEvent(Strings.MakeBlockUniqueUndoName(), this.OnUndo, session);
                }

                RhinoApp.WriteLine(Messages.BlockWillBeUnique());
                return Result.Success;
            }
            else
            {
                RhinoApp.WriteLine(Messages.NotInEditSession());
                return Result.Nothing;
            }
        }

        public override Guid Id => new Guid(Strings.BlockUniqueId());

        /// <summary>
        /// Clears the flag, repaints the overlay panel and clears redo records, so the change
        /// cannot be redone through Rhino's redo.
        /// </summary>
        private void OnUndo(object sender, CustomUndoEventArgs args)
        {
            if (args.Tag is Editing.BlockEditSession session)
            {
                session.SetCreatesNewDefinition(false);
                InstanceEditDC.Instance().GetOverlay().GetPanel().Invalidate();
                session.GetDocument().ClearRedoRecords();
            }
        }
    }
}
