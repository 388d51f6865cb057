/*
 * Rhino command that turns selected groups into blocks. It gathers every group touched by the
 * selection, drops groups with fewer than two objects, wraps each remaining group in a GroupInfo
 * and compares every pair to map nesting. If any groups partly overlap, their members are
 * selected, a message is shown and the command cancels without changes. Otherwise only top-level
 * groups are converted, and each of them converts the groups nested inside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Input.Custom;
using Rhino.UI;




namespace AlnoNor.Commands.AuxiliaryCommands
{
    public class GroupToBlockCommand : Command
    {
        static GroupToBlockCommand _instance;
        public GroupToBlockCommand()
        {
            // Each construction replaces the static Instance, so it refers to the most recently
            // created command object.
            Instance = this;
        }
        ///<summary>The only instance of this command.</summary>
        public override Guid Id => new Guid(Strings.GroupToBlockId());

        public static GroupToBlockCommand Instance
        {
            get { return _instance; }
            private set { _instance = value; }
        }

        public override string EnglishName => Strings.GroupToBlockName();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record(UsageId.GroupToBlock);
            GroupEditUtility.CleanUpGroups(doc);
            var go = new GetObject()
            {
                GroupSelect = true,
                SubObjectSelect = false,
                ReferenceObjectSelect = false
            };
            go.EnablePreSelect(true, true);
            go.SetCommandPrompt(Strings.SelectGroupsToConvertPrompt());
            go.SetCustomGeometryFilter(GeometryFilter);
            // At least one object is required and there is no upper limit. Any result other than
            // picked objects ends the command as a failure.
            if (go.GetMultiple(1, -1) != Rhino.Input.GetResult.Object)
                return Result.Failure;

            HashSet<int> groupIds = new HashSet<int>();
            foreach (var objRef in go.Objects())
            {
                var obj = objRef.Object();
                groupIds.UnionWith(obj.Attributes.GetGroupList());
            }

            var groupTable = doc.Groups;
            // Groups with fewer than two objects are left as they are.
            groupIds.RemoveWhere(gid => groupTable.GroupObjectCount(gid) < 2);
            GroupInfo[] infos = groupIds.Select(gid => new GroupInfo(gid, groupTable.FindIndex(gid).Name, groupTable.GroupMembers(gid))).ToArray();
            var infosCount = infos.Length;
            var count = infosCount - 1;
            var hasConflicts = false;
            // Each unordered pair is tested once: three groups give (0,1), (0,2) and (1,2).
            // RecordOverlap comes first in the ||, so it still runs for every pair after a
            // conflict has been found.
            for (int i = 0; i < count; i++)
            {
                GroupInfo reference = infos[i];
                for (int j = i + 1; j < infosCount; j++)
                {
                    GroupInfo test = infos[j];
                    hasConflicts = reference.RecordOverlap(test) || hasConflicts;
                }
            }

            doc.Views.RedrawEnabled = false;
            if (hasConflicts)
            {
                doc.Objects.UnselectAll();
                foreach (var info in infos)
                {
                    if (info.HasConflicts)
                        doc.Objects.Select(info.MemberIds);
                }

                var msg = Messages.GroupsPartlyOverlap();
                doc.Views.RedrawEnabled = true;
                Dialogs.ShowMessage(msg, Messages.DialogTitle());
                return Result.Cancel;
            }

            var infosDictionary = infos.ToDictionary(info => info.GroupId, info => info);
            // Nested groups are skipped here because their container converts them recursively.
            foreach (var item in infos.Where(info => info.IsOutermostContainer() || info.HasNoOverlaps()))
            {
                item.ConvertToBlock(doc, infosDictionary);
            }

            // The count covers all groups examined, nested ones included.
            RhinoApp.WriteLine(string.Format(Strings.GroupsConvertedFormat(), infos.Length));
            doc.Views.RedrawEnabled = true;
            return Result.Success;
        }

        private bool GeometryFilter(RhinoObject rhinoObject, GeometryBase geometry, ComponentIndex componentIndex)
        {
            return rhinoObject.Attributes.GroupCount > 0;
        }
    }
}
