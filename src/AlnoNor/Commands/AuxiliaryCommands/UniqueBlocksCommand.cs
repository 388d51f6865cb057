using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using AlnoNor;
using static BrariTix.BridaRia.Statics;

namespace AlnoNor.Commands.AuxiliaryCommands
{
    public class UniqueBlocksCommand : Command
    {
        public UniqueBlocksCommand()
        {
            Instance = this;
        }

        public static UniqueBlocksCommand Instance { get; private set; }

        public override Guid Id
        {
            get { return new Guid(UniqueBlocksCommandGuid); }
        }

        public override string EnglishName
        {
            get { return UniqueBlocksCommandEnglishName; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record((UsageId)156);

            var blocks = new Dictionary<Guid, List<InstanceObject>>();
            foreach (var rhinoObject in doc.Objects)
            {
                if (rhinoObject is InstanceObject instance && rhinoObject.IsSelected(false) == 2)
                {
                    if (blocks.ContainsKey(instance.InstanceDefinition.Id))
                    {
                        blocks[instance.InstanceDefinition.Id].Add(instance);
                    }
                    else
                    {
                        blocks[instance.InstanceDefinition.Id] = new List<InstanceObject> { instance };
                    }
                }
            }

            if (blocks.Count == 0)
            {
                RhinoApp.WriteLine(UniqueBlocksNoneSelected);
                return Result.Nothing;
            }

            doc.Objects.UnselectAll();
            foreach (var list in blocks.Values)
            {
                UniqueInstance(doc, list);
            }
            return Result.Success;
        }

        private void UniqueInstance(RhinoDoc doc, List<InstanceObject> list)
        {
            if (list.Count > 0)
            {
                var instanceDefinition = list[0].InstanceDefinition;

                if (instanceDefinition.ArchiveFileStatus != InstanceDefinitionArchiveFileStatus.NotALinkedInstanceDefinition || instanceDefinition.IsReference)
                {
                    RhinoApp.WriteLine(string.Format(UniqueBlocksNotLocal, list[0].Id));
                    return;
                }
                doc.Views.RedrawEnabled = false;

                var newName = doc.InstanceDefinitions.GetUnusedInstanceDefinitionName(instanceDefinition.Name);

                var geometries = new List<GeometryBase>();
                var attributes = new List<ObjectAttributes>();
                foreach (var rhinoObject in instanceDefinition.GetObjects())
                {
                    geometries.Add(rhinoObject.Geometry);
                    attributes.Add(rhinoObject.Attributes);
                }
                var index = doc.InstanceDefinitions.Add(newName, instanceDefinition.Description, Rhino.Geometry.Point3d.Origin, geometries, attributes);

                var ids = new List<Guid>();
                foreach (var instance in list)
                {
                    var t = ((InstanceReferenceGeometry)instance.Geometry).Xform;
                    ids.Add(doc.Objects.AddInstanceObject(index, t, instance.Attributes));

                    doc.Objects.Delete(instance, true);
                }

                doc.Objects.Select(ids, true);

                doc.Views.RedrawEnabled = true;

                RhinoApp.WriteLine(string.Format(UniqueBlocksSuccessFormat, list.Count, instanceDefinition.Name, newName));
            }
        }
    }
}
