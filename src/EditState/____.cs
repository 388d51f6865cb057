using Rhino;
using Rhino.DocObjects;
using System;
using System.Linq;

namespace 뵊
{
    internal class 봸
    {
        private readonly int GroupIndex;
        private readonly string GroupName;
        private readonly Guid[] ObjectIds;

        public int 뵊()
        {
            return this.GroupIndex;
        }

        public string 봕()
        {
            return this.GroupName;
        }

        public Guid[] 봚()
        {
            return this.ObjectIds;
        }

        public 봸(Rhino.RhinoDoc doc, int groupIndex, RhinoObject[] objects)
        {
            this.GroupIndex = groupIndex;
            var group = doc.Groups.FindIndex(groupIndex);
            this.GroupName = string.IsNullOrEmpty(group.Name) ? string.Format(볱.뵐(), groupIndex) : group.Name;
            this.ObjectIds = objects.Select(o => o.Id).ToArray();
        }
    }
}
