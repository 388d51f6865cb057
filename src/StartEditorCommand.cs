/*
 * Restores an edit session through SessionRestorer, and refuses when any session is already on the
 * state stack.
 */
using System;
using Rhino;
using Rhino.Commands;

namespace AlnoNor
{
    public class StartEditorCommand : Command
    {
        public override Guid Id => new Guid(Strings.StartEditorId());

        public override string EnglishName => Strings.StartEditorName();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Usage is recorded before the check, so refused runs are counted too.
            UsageReporter.Record(UsageId.StartEditor);

            if (StateStack.HasAny())
            {
                RhinoApp.WriteLine(Strings.EditSessionAlreadyOpen());
                return Result.Nothing;
            }

            var restorer = new SessionRestorer(doc);
            restorer.Restore(-1);
            return Result.Success;
        }
    }
}
