/*
 * Flips the preference that disables opening a group for editing by double-click, then prints the
 * new state.
 */
using System;
using Rhino;
using Rhino.Commands;

namespace AlnoNor.Commands.EditorCommands
{
    [CommandStyle(Style.NotUndoable)]
    public class DisableDoubleClickOpenGroupCommand : Command
    {
        public override Guid Id => new Guid(Strings.DisableDoubleClickOpenGroupId());

        public override string EnglishName => Strings.DisableDoubleClickOpenGroupName();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record(UsageId.DisableDoubleClickOpenGroup);
            var wasDisabled = Preferences.Get(Preference.DisableDoubleClickGroupEdit);
            // The message follows the old value. If double-click editing was not disabled, it is
            // disabled now and the disabled message prints.
            Preferences.Set(Preference.DisableDoubleClickGroupEdit, !wasDisabled, true);

            if (!wasDisabled)
            {
                RhinoApp.WriteLine(Messages.DoubleClickGroupEditDisabled());
            }
            else
            {
                RhinoApp.WriteLine(Messages.DoubleClickGroupEditEnabled());
            }

            return Result.Success;
        }
    }
}
