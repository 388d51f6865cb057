/*
 * Opens a group edit session. StartGroupEdit passes the selected objects through the shared
 * instance's _objects field and then runs the command by its English name, and RunCommand reads
 * that field.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;

namespace AlnoNor.Commands.EditorCommands
{
    [CommandStyle(Style.NotUndoable)]
    public class GroupEditCommand : Command
    {
        private RhinoObject[] _objects;

        public GroupEditCommand()
        {
            Instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static GroupEditCommand Instance { get; private set; }

        public override Guid Id => new Guid(Strings.GroupEditId());

        public static void StartGroupEdit(RhinoDoc doc, RhinoObject[] selectedObjects)
        {
            // Returns while a command is already running, so _objects is not overwritten and no
            // nested run starts.
            if (InCommand())
            {
                return;
            }

            Instance._objects = selectedObjects;
            RhinoApp.ExecuteCommand(doc, Instance.EnglishName);
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var newGroupIndex = GroupEditUtility.FindCommonGroupIndex(doc, this._objects, true);
            // The field is cleared right after use so a later run does not reuse an old selection.
            // An index of -1, meaning no common group was found, cancels.
            this._objects = null;

            if (newGroupIndex == -1)
            {
                return Result.Cancel;
            }

            var objects = doc.Groups.GroupMembers(newGroupIndex);
            // The session takes its space from the attributes of the group's first member.
            var session = new GroupEditSession(doc, newGroupIndex, objects, objects[0].Attributes.Space);
            session.Enter();

            return Result.Success;
        }

        public override string EnglishName => Strings.GroupEditName();
    }
}
