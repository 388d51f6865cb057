using Rhino.DocObjects;

namespace AlnoNor
{
    internal class GroupMembershipStep
    {
        private readonly GroupEditSession _groupSession;
        public GroupMembershipStep(GroupEditSession session)
        {
            _groupSession = session;
        }
        public void DetachObjects()
        {
            if (_groupSession.GetObjectModeController().TryFind(_groupSession.GetEditedGroup().GetObjectIds(), out RhinoObject[] members))
            {
                EnumerableExtensions.ForEach(members, RemoveFromGroup);
            }
        }
        public void RegroupObjects()
        {
            RhinoObject[] objects = _groupSession.GetStateTracker().EditableObjects();
            if (objects.Length < 2)
            {
                return;
            }
            EnumerableExtensions.ForEach(objects, AddToGroup);
        }
        private void RemoveFromGroup(RhinoObject obj)
        {
            obj.Attributes.RemoveFromGroup(_groupSession.GetEditedGroup().GetGroupIndex());
            obj.CommitChanges();
            _groupSession.GetStateTracker().AddState(obj, EditFlags.GroupMember, true, true);
        }
        private void AddToGroup(RhinoObject obj)
        {
            obj.Attributes.AddToGroup(_groupSession.GetEditedGroup().GetGroupIndex());
            obj.CommitChanges();
        }
    }
}
