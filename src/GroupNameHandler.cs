using Rhino;
using Rhino.DocObjects;
using Rhino.UI;

namespace AlnoNor
{
    internal class GroupNameHandler : NameHandler
    {
        private readonly GroupEditSession _groupSession;
        public override string CurrentName()
        {
            return _groupSession.GetEditedGroup().GetGroupName();
        }
        public GroupNameHandler(GroupEditSession session) : base(session)
        {
            _groupSession = session;
        }
        protected override bool TryAskNewName(out string name)
        {
            name = null;
            if (!Dialogs.ShowEditBox(Messages.RenameTitle(), Messages.NewGroupNamePrompt(), CurrentName(), false, out string newName))
            {
                return false;
            }
            if (newName == CurrentName())
            {
                name = null;
                return true;
            }
            if (_groupSession.GetDocument().Groups.FindName(newName) != null)
            {
                Dialogs.ShowMessage(Messages.GroupNameExists(), Messages.DialogTitle());
                return false;
            }
            name = newName;
            RhinoApp.WriteLine(Messages.NewGroupNamePrompt());
            return true;
        }
        protected override bool ApplyName(string name)
        {
            return _groupSession.GetDocument().Groups.ChangeGroupName(_groupSession.GetEditedGroup().GetGroupIndex(), name);
        }
    }
}
