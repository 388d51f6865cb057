/*
 * Snapshot of the group being edited: its index, a display name, and the ids of the objects passed
 * in, all fixed at construction.
 */
using Rhino;
using Rhino.DocObjects;
using System;
using System.Linq;

namespace AlnoNor
{
    internal class EditedGroup
    {
        private readonly int GroupIndex;
        private readonly string GroupName;
        private readonly Guid[] ObjectIds;

        public int GetGroupIndex()
        {
            return this.GroupIndex;
        }

        public string GetGroupName()
        {
            return this.GroupName;
        }

        public Guid[] GetObjectIds()
        {
            return this.ObjectIds;
        }

        public EditedGroup(Rhino.RhinoDoc doc, int groupIndex, RhinoObject[] objects)
        {
            this.GroupIndex = groupIndex;
            var group = doc.Groups.FindIndex(groupIndex);
            // An unnamed group gets a name built from Messages.GroupNameFormat and its index.
            this.GroupName = string.IsNullOrEmpty(group.Name) ? string.Format(Messages.GroupNameFormat(), groupIndex) : group.Name;
            this.ObjectIds = objects.Select(o => o.Id).ToArray();
        }
    }
}
