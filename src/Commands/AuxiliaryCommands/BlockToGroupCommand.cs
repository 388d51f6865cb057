/*
 * Turns block instances into loose copies of their contents, collecting each instance's pieces
 * into a new group. Each selected instance goes through a recursive pass. Its definition objects
 * are copied with the instance transform applied, then the instance is deleted. When there are
 * several copies, they are put into a fresh group. Every copy also joins all groups inherited from
 * enclosing instances. Any copy that is itself an instance is handled the same way, so nested
 * pieces end up in every ancestor group. The number of groups created is reported once all
 * selected instances are done.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.Input;
using AlnoNor.Helpers;

namespace AlnoNor.Commands.AuxiliaryCommands
{
    public class BlockToGroupCommand : Command
    {
        private static BlockToGroupCommand _instance;

        public BlockToGroupCommand()
        {
            Instance = this;
        }

        public override Guid Id => new Guid(CommandStatement.BlockToGroupId());

        public static BlockToGroupCommand Instance
        {
            get => _instance;
            private set => _instance = value;
        }

        public override string EnglishName => CommandStatement.BlockToGroupName();

        /// <summary>
        /// Counts groups created during one run; it is reset at the start of each run and
        /// incremented by the recursion.
        /// </summary>
        private int _numberOfGroups;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record(UsageId.BlockToGroup);
            GetObject go = new GetObject();
            go.GeometryFilter = ObjectType.InstanceReference;
            go.EnablePreSelect(true, true);
            go.SetCommandPrompt(CommandStatement.SelectBlocksPrompt());
            // At least one instance is required, with no upper limit; anything other than a
            // successful pick ends the command without changes.
            if (go.GetMultiple(1, -1) != GetResult.Object)
                return Result.Nothing;

            var iobjs = new List<InstanceObject>();
            foreach (var objRef in go.Objects())
                iobjs.Add(objRef.Object() as InstanceObject);
            this._numberOfGroups = 0;
            // Redraw is turned off while objects are copied, deleted and regrouped, and it is
            // turned back on after the loop.
            doc.Views.RedrawEnabled = false;

            foreach (var iobj in iobjs)
                ExplodeIntoGroupRecursive(doc, iobj, null);
            doc.Views.RedrawEnabled = true;
            RhinoApp.WriteLine(string.Format(CommandStatement.GroupReport(), _numberOfGroups));
            return Result.Success;
        }

        private void ExplodeIntoGroupRecursive(RhinoDoc doc, InstanceObject iobj, int[] groups)
        {
            // Copies are made before the instance is deleted, and ids that could not be copied
            // come back separately so they can be reported.
            var copiedIds = this.DuplicateSingleInstance(iobj, out var failedIds);
           
            doc.Objects.Delete(iobj, true, true);

            foreach (var id in failedIds)
              RhinoApp.WriteLine(Briritix_Util.CannotUnblockMessage() + id.ToString());

            var groupIndex = -1;
            // A single copy gets no group of its own; it only joins inherited groups. So a block
            // with one object adds nothing to the count.
            if (copiedIds.Length > 1)
            {
                groupIndex = doc.Groups.Add();
                _numberOfGroups++;
            }

            for (int i = 0; i < copiedIds.Length; i++)
            {
                var unblockedObject = doc.Objects.FindId(copiedIds[i]);

                if (groupIndex != -1) unblockedObject.Attributes.AddToGroup(groupIndex);
                if (groups != null)
                    foreach (var group in groups)
                        unblockedObject.Attributes.AddToGroup(group);
                unblockedObject.CommitChanges();

                // A nested instance copy is exploded in turn, receiving this level's group plus
                // all inherited ones. For example, an outer block of three objects containing a
                // two-object block yields two groups, and the inner pieces belong to both.
                if (unblockedObject is InstanceObject nestedInstance)
                {
                    var groupIndices = new List<int>();
                    if (groupIndex != -1) groupIndices.Add(groupIndex);
                    if (groups != null) groupIndices.AddRange(groups);

                    if (groupIndices.Count > 0)
                        ExplodeIntoGroupRecursive(doc, nestedInstance, groupIndices.ToArray());
                    else
                        ExplodeIntoGroupRecursive(doc, nestedInstance, null);
                }
            }
        }

        private Guid[] DuplicateSingleInstance(InstanceObject instance, out Guid[] failedIds)
        {
            var innerObjects = instance.InstanceDefinition.GetObjects();
            var succeeded = new List<Guid>();
            var failed = new List<Guid>();

            foreach (var innerObject in innerObjects)
            {
                // Each definition object is placed with the outer instance's transform.
                var rhinoObject = AddTransformedCopy(innerObject, instance.InstanceXform);
                if (rhinoObject != null)
                {
                    succeeded.Add(rhinoObject.Id);
                    continue;
                }

                failed.Add(innerObject.Id);
            }

            failedIds = failed.ToArray();
            return succeeded.ToArray();
        }

        private RhinoObject AddTransformedCopy(RhinoObject rhinoObject, Transform xform)
        {
            var doc = RhinoDoc.ActiveDoc;
            Guid guid;
            if (rhinoObject is InstanceObject instance)
            {
                var definition = instance.InstanceDefinition;
                // xform * instance.InstanceXform applies the nested instance's own placement first
                // and then the outer one, so the new instance sits where it appeared inside the
                // parent.
                guid = doc.Objects.AddInstanceObject(definition.Index, xform * instance.InstanceXform, instance.Attributes);
            }
            else
                try { guid = doc.Objects.Transform(rhinoObject.Id, xform, false); }
                catch { return null; }

            // The object is looked up in the active document; if nothing is found for the id, the
            // caller treats it as a failed copy.
            return doc.Objects.Find(guid);
        }
    }
}
