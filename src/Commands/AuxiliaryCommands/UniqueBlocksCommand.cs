using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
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

            var instancesByDefinition = new Dictionary<Guid, List<InstanceObject>>();
            foreach (var rhinoObject in doc.Objects)
            {
                if (rhinoObject is InstanceObject instance && rhinoObject.IsSelected(false) == 2)
                {
                    if (instancesByDefinition.ContainsKey(instance.InstanceDefinition.Id))
                    {
                        instancesByDefinition[instance.InstanceDefinition.Id].Add(instance);
                    }
                    else
                    {
                        instancesByDefinition[instance.InstanceDefinition.Id] = new List<InstanceObject> { instance };
                    }
                }
            }

            if (instancesByDefinition.Count == 0)
            {
                RhinoApp.WriteLine(UniqueBlocksNoneSelected);
                return Result.Nothing;
            }

            doc.Objects.UnselectAll();
            foreach (var instances in instancesByDefinition.Values)
            {
                MakeUnique(doc, instances);
            }
            return Result.Success;
        }

        private void MakeUnique(RhinoDoc doc, List<InstanceObject> instances)
        {
            if (instances.Count > 0)
            {
                var instanceDefinition = instances[0].InstanceDefinition;

                if (instanceDefinition.ArchiveFileStatus != InstanceDefinitionArchiveFileStatus.NotALinkedInstanceDefinition || instanceDefinition.IsReference)
                {
                    RhinoApp.WriteLine(string.Format(UniqueBlocksNotLocal, instances[0].Id));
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
                foreach (var instance in instances)
                {
                    var xform = ((InstanceReferenceGeometry)instance.Geometry).Xform;
                    ids.Add(doc.Objects.AddInstanceObject(index, xform, instance.Attributes));

                    doc.Objects.Delete(instance, true);
                }

                doc.Objects.Select(ids, true);

                doc.Views.RedrawEnabled = true;

                RhinoApp.WriteLine(string.Format(UniqueBlocksSuccessFormat, instances.Count, instanceDefinition.Name, newName));
            }
        }
    }
}
