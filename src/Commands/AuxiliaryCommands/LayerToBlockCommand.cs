using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using System;
using System.Collections.Generic;
using static BrariTix.BridaRia.Statics;

namespace AlnoNor.Commands.AuxiliaryCommands
{
    public class LayerToBlockCommand : Command
    {
        public LayerToBlockCommand()
        {
            Instance = this;
        }

        public override Guid Id
        {
            get { return new Guid(LayerToBlockCommandGuid); }
        }

        private static LayerToBlockCommand _instance;
        public static LayerToBlockCommand Instance
        {
            get { return _instance; }
            private set { _instance = value; }
        }

        public override string EnglishName
        {
            get { return LayerToBlockCommandEnglishName; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record((UsageId)153);

            var go = new OptionGetter(doc, LayerToBlockCommandPrompt, this, true, true);
            var allLayersOption = AllLayersOption;
            var allObjectsOption = AllObjectsOption;
            go.AddToggle(allLayersOption, false, VisibleLayersOnlyValue, allLayersOption);
            go.AddToggle(allObjectsOption, false, VisibleObjectsOnlyValue, allObjectsOption);
            if (go.Get() == GetResult.Cancel)
                return Result.Cancel;

            var allLayers = go.GetBool(allLayersOption);
            var allObjects = go.GetBool(allObjectsOption);

            var selectedObjects = new List<Guid>();

            var parentLayer = new Layer { Name = LayerToBlockCommandLayerParentName };

            var parentLayerIndex = doc.Layers.FindByFullPath(LayerToBlockCommandLayerParentName, -1);
            if (parentLayerIndex == -1)
            {
                parentLayerIndex = doc.Layers.Add(parentLayer);
            }
            else
            {
                doc.Layers.ForceLayerVisible(parentLayerIndex);
            }

            foreach (var sourceLayer in doc.Layers)
            {
                if (sourceLayer.IsReference || !sourceLayer.IsValid || sourceLayer.Index == parentLayerIndex)
                    continue;

                if (!allLayers && sourceLayer.IsVisible == false)
                {
                    continue;
                }
                if (!allLayers && sourceLayer.IsLocked)
                {
                    continue;
                }

                var layerIndex = sourceLayer.Index;


                var oes = new ObjectEnumeratorSettings
                {
                    LayerIndexFilter = layerIndex,
                    LockedObjects = allObjects,
                    ReferenceObjects = false,
                    HiddenObjects = allObjects,
                    IncludeGrips = false,
                    IncludePhantoms = false,
                };

                var bb = BoundingBox.Empty;


                var name = LayerToBlockCommandBlockPrefix + sourceLayer.FullPath.Replace(LayerToBlockCommandDelimiters, LayerToBlockNameSeparator);
                var geometries = new List<GeometryBase>();
                var attributes = new List<ObjectAttributes>();
                foreach (var obj in doc.Objects.GetObjectList(oes))
                {
                    geometries.Add(obj.Geometry);
                    attributes.Add(obj.Attributes);
                    bb.Union(obj.Geometry.GetBoundingBox(true));
                }

                // skip empty layers
                if (geometries.Count == 0)
                    continue;

                var origin = bb.PointAt(0.5, 0.5, 0.0);

                // create the block
                var idef = doc.InstanceDefinitions.Find(name);
                int idefIndex;
                if (null == idef)
                {
                    idefIndex =
                        doc.InstanceDefinitions.Add(
                            name, LayerToBlockCommandBlockDescription, origin, geometries, attributes);
                }
                else
                {
                    geometries.ForEach(g => g.Transform(Transform.Translation(Point3d.Origin - origin)));
                    doc.InstanceDefinitions.ModifyGeometry(idef.Index, geometries, attributes);
                    idefIndex = idef.Index;
                }

                var definition = doc.InstanceDefinitions[idefIndex];
                var definitionId = definition.Id;

                // reuse block instance (enables multiple calls of this command)
                var skipInstance = false;
                foreach (var obj in doc.Objects.FindByLayer(doc.Layers.FindIndex(parentLayerIndex)))
                {
                    if (obj.ObjectType == ObjectType.InstanceReference)
                    {
                        if (((InstanceReferenceGeometry)obj.Geometry).ParentIdefId == definitionId)
                        {
                            skipInstance = true;
                            selectedObjects.Add(obj.Id);
                            break;
                        }
                    }
                }

                if (!skipInstance)
                {
                    var instanceAttributes = new ObjectAttributes
                    {
                        LayerIndex = parentLayerIndex
                    };
                    var instanceId = doc.Objects.AddInstanceObject(idefIndex, Transform.Translation(new Vector3d(origin)), instanceAttributes);
                    selectedObjects.Add(instanceId);
                }
            }

            if (selectedObjects.Count > 0)
                doc.Objects.Select(selectedObjects);


            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
