using Rhino.DocObjects;
using Rhino;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;
using System;
using AlnoNor;

namespace AlnoNor.Commands.AuxiliaryCommands
{
    internal class GroupInfo
    {
        public int GroupId;
        public HashSet<Guid> MemberIds;
        private readonly List<int> contains;
        private readonly List<int> containedBy;
        private readonly List<int> conflicts;
        public bool HasConflicts;
        private Guid instanceId;
        private string name;
        [System.Runtime.CompilerServices.SpecialName]
        public bool IsRoot() => conflicts.Count == 0;
        [System.Runtime.CompilerServices.SpecialName]
        public bool IsParent() => conflicts.Count > 0 && contains.Count == 0;
        private BoundingBox bbox = BoundingBox.Empty;
        public GroupInfo(int gid, string n, RhinoObject[] members)
        {
            GroupId = gid;
            name = n;
            MemberIds = members.Select(e => e.Id).ToHashSet();
            foreach (var member in members)
            {
                bbox.Union(member.Geometry.GetBoundingBox(true));
            }

            contains = new List<int>();
            containedBy = new List<int>();
            conflicts = new List<int>();
            instanceId = Guid.Empty;
        }

        public bool UnionIfOverlap(GroupInfo other)
        {
            if (other.MemberIds.Overlaps(MemberIds))
            {
                conflicts.Add(other.GroupId);
                other.conflicts.Add(GroupId);
                if (other.MemberIds.IsProperSubsetOf(MemberIds))
                {
                    other.contains.Add(GroupId);
                    containedBy.Add(other.GroupId);
                }
                else if (other.MemberIds.IsProperSupersetOf(MemberIds))
                {
                    contains.Add(other.GroupId);
                    other.containedBy.Add(GroupId);
                }
                else
                {
                    HasConflicts = true;
                    other.HasConflicts = true;
                }
            }
            return HasConflicts;
        }

        public void UnionTest(RhinoDoc doc, Dictionary<int, GroupInfo> driectory)
        {

            if (instanceId != Guid.Empty)
                return;

            HashSet<Guid> memberIds = MemberIds.ToHashSet();

            foreach (int id in containedBy)
            {
                var info = driectory[id];
                info.UnionTest(doc, driectory);
                memberIds.Add(info.instanceId);
                memberIds.ExceptWith(info.MemberIds);
            }

            Plane plane = Plane.WorldXY;
            plane.Origin = bbox.Center;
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
            foreach (var memberId in memberIds)
                doc.Objects.Transform(memberId, Transform.PlaneToPlane(Plane.WorldXY, plane), true);
            RhinoApp.WriteLine(Messages.GroupBlockCreateFailed() + name);
        }
    }
}
