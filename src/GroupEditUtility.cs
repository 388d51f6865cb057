/*
 * Helpers that decide whether a group edit can start and which group it targets. A double click
 * starts an edit only when the preference allows it, no command is running and the selection holds
 * a grouped object; the start itself waits for the next idle. FindCommonGroupIndex intersects the
 * group lists of the given, selected or picked objects and requires a single result, optionally
 * cleaning up groups and retrying once. CleanUpGroups deletes empty, single-member and duplicate
 * groups.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.Runtime;
using System;
using System.Linq;

namespace AlnoNor
{
    internal static class GroupEditUtility
    {
        public static void StartFromDoubleClick(Rhino.RhinoDoc doc, out bool started)
        {
            started = false;

            if (Preferences.Get(Preference.DisableDoubleClickGroupEdit))
            {
                UsageReporter.Record(UsageId.GroupEditBlocked);
                return;
            }

            if (Rhino.Commands.Command.InCommand())
            {
                return;
            }

            RhinoObject[] objects;
            if (TryGetGroupedSelection(doc, out objects))
            {
                started = true;
                EventHandler onIdle = null;
                // The handler removes itself before starting the edit, so it runs on one idle
                // event only, and the command starts outside the double-click handling.
                onIdle = (sender, args) =>
                {
                    Rhino.RhinoApp.Idle -= onIdle;
                    Commands.EditorCommands.GroupEditCommand.StartGroupEdit(doc, objects);
                };
                Rhino.RhinoApp.Idle += onIdle;
                return;
            }
        }

        /// <summary>
        /// Returns true when at least one selected object is grouped. A lone grouped object is
        /// instead removed from all its groups, a notice is shown, and false is returned.
        /// </summary>
        public static bool TryGetGroupedSelection(Rhino.RhinoDoc doc, out RhinoObject[] selected)
        {
            var result = false;
            selected = doc.Objects.GetSelectedObjects(true, false).ToArray();
            foreach (var o in selected)
            {
                if (o.Attributes.GroupCount > 0)
                {
                    result = true;
                    break;
                }
            }

            if (selected.Length == 1 & result)
            {
                var obj = selected[0];
                obj.Attributes.RemoveFromAllGroups();
                obj.CommitChanges();

                Rhino.UI.Dialogs.ShowMessage(Messages.OnlyGroupMemberUngrouped(), Messages.DialogTitleNotice());

                return false;
            }
            else
                return result;
        }

        /// <summary>
        /// Returns the index of the one group shared by every grouped object, or -1 after a
        /// message. With null objects it uses a grouped selection, and otherwise prompts for
        /// objects.
        /// </summary>
        public static int FindCommonGroupIndex(Rhino.RhinoDoc doc, RhinoObject[] objects, bool allowNormalize)
        {
            if (objects == null)
            {
                RhinoObject[] selectedObjects;
                if (GroupEditUtility.TryGetGroupedSelection(doc, out selectedObjects))
                    objects = selectedObjects;
                else
                {
                    var getObject = new Rhino.Input.Custom.GetObject();
                    getObject.GroupSelect = true;
                    getObject.SetCommandPrompt(Messages.SelectGroupedObjectsPrompt());
                    getObject.AcceptNothing(true);
                    getObject.GeometryFilter = Rhino.DocObjects.ObjectType.AnyObject;
                    getObject.GetMultiple(1, -1);
                    if (getObject.CommandResult() != Rhino.Commands.Result.Success || getObject.ObjectCount < 1)
                    {
                        getObject.Dispose();
                        Rhino.RhinoApp.WriteLine(Messages.NothingSelected());
                        return -1;
                    }

                    objects = getObject.Objects().Select(o => o.Object()).ToArray();
                    getObject.Dispose();
                }
            }

            if (objects.Length == 0)
            {
                Rhino.RhinoApp.WriteLine(Messages.NothingSelected());
                return -1;
            }

            var candidateSet = new System.Collections.Generic.HashSet<int>();
            var count = 0;
            foreach (var rhinoObject in objects)
            {
                // Objects in no group are skipped and not counted. The first grouped object seeds
                // the set and later ones intersect it: {1,2} then {2,3} leaves {2}.
                int[] groupIndices = rhinoObject.GetGroupList();
                if (groupIndices != null)
                {
                    if (count++ == 0)
                        candidateSet.UnionWith(groupIndices);
                    else
                        candidateSet.IntersectWith(groupIndices);
                }
            }

            objects = null;

            if (candidateSet.Count == 0)
            {
                Rhino.RhinoApp.WriteLine(Messages.NoCommonGroup());
                return -1;
            }

            if (candidateSet.Count > 1)
            {
                if (allowNormalize)
                {
                    CleanUpGroups(doc);
                    // objects was set to null above, so the retry reads the selection or prompts
                    // again; passing false prevents a second cleanup.
                    return GroupEditUtility.FindCommonGroupIndex(doc, objects, false);
                }

                Rhino.UI.Dialogs.ShowMessage(Messages.MultipleGroupsSelected(), Messages.CancelLabel());
                return -1;
            }
            return candidateSet.First();
        }

        public static void CleanUpGroups(Rhino.RhinoDoc doc)
        {
            Rhino.RhinoApp.WriteLine(Messages.CleaningUpGroups());
            var groups = doc.Groups;
            var memberHashes = new System.Collections.Generic.HashSet<int>();
            // Indices are copied to an array first because groups are deleted during the loop.
            foreach (var index in groups.Select(g => g.Index).ToArray())
            {
                var members = groups.GroupMembers(index);
                // Groups with no member list or with a single member are deleted.
                if (members == null || members.Length == 1)
                {
                    groups.Delete(index);
                    continue;
                }
                // A group whose member-id sum matches one already seen is deleted, so the first
                // index encountered is kept.
                var hashCode = GetIdsHashCode(members.Select(o => o.Id));
                if (memberHashes.Contains(hashCode))
                {
                    groups.Delete(index);
                }
                else
                {
                    memberHashes.Add(hashCode);
                }
            }
        }

        /// <summary>
        /// Summing makes the value independent of member order, so the same members listed in a
        /// different order give the same value.
        /// </summary>
        private static int GetIdsHashCode(System.Collections.Generic.IEnumerable<Guid> ids)
        {
            var hash = 0;
            foreach (var guid in ids)
            {
                hash += guid.GetHashCode();
            }
            return hash;
        }
    }
}
