/*
 * Models one Rhino group for conversion into a block. It records the group's member ids and the
 * combined bounding box of their geometry. It then compares itself pairwise with other groups to
 * find which groups nest inside it, which contain it and which only partly overlap it. Finally it
 * turns the group into a block definition plus one instance. Conversion handles nested groups
 * first, so each inner group becomes a single instance inside the outer block, and instanceId
 * marks converted groups so an inner group shared by several containers is built once.
 */
using Rhino.DocObjects;
using Rhino;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;
using System;

namespace AlnoNor.Commands.AuxiliaryCommands
{
    internal class GroupInfo
    {
        public int GroupId;
        public HashSet<Guid> MemberIds;
        private readonly List<int> containingGroupIds;
        /// <summary>
        /// Ids of groups whose members are a proper subset of this group's members. ConvertToBlock
        /// turns each of them into an instance before it builds this block.
        /// </summary>
        private readonly List<int> nestedGroupIds;
        private readonly List<int> overlappingGroupIds;
        public bool HasConflicts;
        /// <summary>
        /// Stays Guid.Empty until ConvertToBlock succeeds. A non-empty value makes later calls
        /// return at once.
        /// </summary>
        private Guid instanceId;
        private string name;
        public bool HasNoOverlaps() => overlappingGroupIds.Count == 0;
        public bool IsOutermostContainer() => overlappingGroupIds.Count > 0 && containingGroupIds.Count == 0;
        /// <summary>
        /// Starts empty and grows by Union with each member's accurate bounding box. Its center
        /// becomes the block's base point.
        /// </summary>
        private BoundingBox bbox = BoundingBox.Empty;
        public GroupInfo(int groupId, string groupName, RhinoObject[] members)
        {
            GroupId = groupId;
            name = groupName;
            MemberIds = members.Select(member => member.Id).ToHashSet();
            foreach (var member in members)
            {
                bbox.Union(member.Geometry.GetBoundingBox(true));
            }

            containingGroupIds = new List<int>();
            nestedGroupIds = new List<int>();
            overlappingGroupIds = new List<int>();
            instanceId = Guid.Empty;
        }

        /// <summary>
        /// Records the relation on both groups, so the caller only needs to test each unordered
        /// pair once. Returns this group's cumulative conflict flag, which may already be true from
        /// an earlier pair.
        /// </summary>
        public bool RecordOverlap(GroupInfo other)
        {
            if (other.MemberIds.Overlaps(MemberIds))
            {
                overlappingGroupIds.Add(other.GroupId);
                other.overlappingGroupIds.Add(GroupId);
                if (other.MemberIds.IsProperSubsetOf(MemberIds))
                {
                    other.containingGroupIds.Add(GroupId);
                    nestedGroupIds.Add(other.GroupId);
                }
                else if (other.MemberIds.IsProperSupersetOf(MemberIds))
                {
                    containingGroupIds.Add(other.GroupId);
                    other.nestedGroupIds.Add(GroupId);
                }
                else
                {
                    // Example: {a,b} against {b,c} share b, but neither contains the other, so
                    // both groups are flagged. Two identical member sets also land here.
                    HasConflicts = true;
                    other.HasConflicts = true;
                }
            }
            return HasConflicts;
        }

        public void ConvertToBlock(RhinoDoc doc, Dictionary<int, GroupInfo> infosByGroupId)
        {

            if (instanceId != Guid.Empty)
                return;

            // Works on a copy so that MemberIds stays intact, because a containing group later
            // removes these ids from its own set.
            HashSet<Guid> memberIds = MemberIds.ToHashSet();

            foreach (int id in nestedGroupIds)
            {
                var info = infosByGroupId[id];
                info.ConvertToBlock(doc, infosByGroupId);
                memberIds.Add(info.instanceId);
                memberIds.ExceptWith(info.MemberIds);
            }

            Plane plane = Plane.WorldXY;
            plane.Origin = bbox.Center;
            // This is a translation by minus the box center. A center of (10, 5, 0) moves the
            // members by (-10, -5, 0), so the definition is built around the world origin.
            var toRootPlane = Transform.PlaneToPlane(plane, Plane.WorldXY);
            var toRootPlaneDuplicates = new List<GeometryBase>();
            var toRootPlaneAttributes = new List<ObjectAttributes>();
            foreach (var memberId in memberIds)
            {
                var id = doc.Objects.Transform(memberId, toRootPlane, true);
                var obj = doc.Objects.FindId(id);
                if (obj == null)
                    continue;
                toRootPlaneDuplicates.Add(obj.Geometry.Duplicate());
                toRootPlaneAttributes.Add(obj.Attributes.Duplicate());
            }

            var idef = doc.InstanceDefinitions.Find(name);
            if (idef != null)
                name = doc.InstanceDefinitions.GetUnusedInstanceDefinitionName(name);
            int idefIndex = doc.InstanceDefinitions.Add(
                name,
                Strings.GroupToBlockDefinitionDescription(),
                Point3d.Origin,
                toRootPlaneDuplicates,
                toRootPlaneAttributes);
            if (idefIndex != -1)
            {
                // The inverse transform places the instance back at the box center, so the block
                // appears where the loose members were.
                Guid instId = doc.Objects.AddInstanceObject(idefIndex, Transform.PlaneToPlane(Plane.WorldXY, plane));
                if (instId != Guid.Empty)
                {
                    foreach (var memberId in memberIds)
                    {
                        _ = doc.Objects.Delete(new ObjRef(memberId), true, true);
                    }

                    instanceId = instId;
                    return;
                }
            }
            // Reached when the definition or the instance couldn't be added. The members are moved
            // back to their places and the block name is printed with the failure message.
            foreach (var memberId in memberIds)
                doc.Objects.Transform(memberId, Transform.PlaneToPlane(Plane.WorldXY, plane), true);
            RhinoApp.WriteLine(Messages.GroupBlockCreateFailed() + name);
        }
    }
}
