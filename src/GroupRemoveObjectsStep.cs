using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace AlnoNor
{
    internal class GroupRemoveObjectsStep : RemoveObjectsStepBase
    {
        private readonly GroupEditSession _groupSession;
        public GroupRemoveObjectsStep(GroupEditSession session) : base(session)
        {
            _groupSession = session;
        }
        protected override void ProcessObjects(RhinoObject[] objects)
        {
            if (objects.Length == 0)
            {
                return;
            }
            List<RemovedObject> undoItems = new List<RemovedObject>();
            foreach (RhinoObject obj in objects)
            {
                EditFlags state;
                EditRecord record;
                _groupSession.GetObjectOperations().Classify(obj, out state, out record);
                if (state != EditFlags.None)
                {
                    undoItems.Add(new RemovedObject(obj.Id, state, _groupSession));
                    _groupSession.GetStateTracker().RemoveState(obj, EditFlags.GroupMember, false, true);
                    _groupSession.GetStateTracker().AddState(obj, EditFlags.Outside | EditFlags.OutsideNormal, false, true);
                }
            }
            _groupSession.GetOutsideObjectsDisplay().ApplyOutsideMode(true);
            using (new UndoRecords.Record(Strings.RemoveObjectsUndoPrefix() + _groupSession.GetDisplayName() + Strings.ClosingParenthesis(), _groupSession.GetDocument()))
            {
                _groupSession.GetDocument().AddCustomUndoEvent(Strings.RemoveObjectsUndoPrefix() + _groupSession.GetDisplayName() + Strings.ClosingParenthesis(), OnUndoRemove, undoItems.ToArray());
            }
        }
        protected override GetObjectGeometryFilter GetGeometryFilter()
        {
            return IsRemovable;
        }
        private bool IsRemovable(RhinoObject obj, GeometryBase geometry, ComponentIndex componentIndex)
        {
            EditFlags state;
            EditRecord record;
            _groupSession.GetObjectOperations().Classify(obj, out state, out record);
            return state != EditFlags.None;
        }
        private void OnUndoRemove(object sender, CustomUndoEventArgs args)
        {
            RemovedObject[] removed = args.Tag as RemovedObject[];
            if (removed != null)
            {
                int level = StateStack.TopIndex();
                EnumerableExtensions.ForEach(removed, item => item.Restore(args.Document, level));
            }
        }
        private readonly struct RemovedObject
        {
            private readonly System.Guid id;
            private readonly EditFlags state;
            private readonly GroupEditSession owner;
            private readonly int groupIndex;
            public RemovedObject(System.Guid objectId, EditFlags objectState, GroupEditSession objectOwner)
            {
                id = objectId;
                state = objectState;
                owner = objectOwner;
                groupIndex = objectOwner.GetEditedGroup().GetGroupIndex();
            }
            public void Restore(RhinoDoc doc, int level)
            {
                RhinoObject obj = doc.Objects.FindId(id);
                if (obj == null || obj.IsDeleted)
                {
                    return;
                }
                if (level == owner.GetDepth())
                {
                    owner.GetStateTracker().RemoveState(obj, 
                        EditFlags.Outside | EditFlags.Hidden | EditFlags.Locked | EditFlags.OutsideNormal, true, true);

                    owner.GetStateTracker().AddState(obj, state, true, true);
                    return;
                }
                if (!obj.IsInstanceDefinitionGeometry)
                {
                    obj.Attributes.AddToGroup(groupIndex);
                    ObjectDataExtensions.SetDepth(obj, level);
                    obj.CommitChanges();
                }
            }
        }
    }
}
