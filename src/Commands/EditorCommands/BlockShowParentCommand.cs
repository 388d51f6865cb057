/*
 * Shows each object outside the current edit session that the session's state tracker lists as
 * Normal, then locks it, so it is visible but cannot be selected. With no session it only redraws.
 */
using System;
using Rhino;
using Rhino.Commands;

namespace AlnoNor.Commands.EditorCommands
{
    public class BlockShowParentCommand : Command
    {
        public BlockShowParentCommand()
        {
            Instance = this;
        }

        public override Guid Id => new Guid(Strings.BlockShowParentId());

        /// <summary>
        /// The only instance of the BlockShowParentCommand command.
        /// </summary>
        public static BlockShowParentCommand Instance { get; private set; }

        public override string EnglishName => Strings.BlockShowParentName();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record(UsageId.BlockShowParent);
            var session = StateStack.Current();

            if (session != null)
            {
                foreach (var entry in session.GetStateTracker().OutsideObjects())
                {
                    // Only entries recorded as Normal are touched. Outside objects recorded as
                    // Hidden or Locked keep their current state.
                    if (entry.Value == ObjectVisibility.Normal)
                    {
                        doc.Objects.Show(entry.Key, true);
                        doc.Objects.Lock(entry.Key, true);
                    }
                }
            }

            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
