using System;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace AlnoNor
{
    internal class GroupStateTracker : EditStateTracker
    {
        private readonly GroupEditSession _groupSession;
        public GroupStateTracker(GroupEditSession session) : base(session)
        {
            _groupSession = session;
        }
        public override void AddEditable(System.Guid id)
        {
            base.AddEditable(id);
            if (_groupSession.IsNestedInSameKind())
            {
                _groupSession.GetPrevious().GetStateTracker().AddEditable(id);
            }
        }
    }
}
