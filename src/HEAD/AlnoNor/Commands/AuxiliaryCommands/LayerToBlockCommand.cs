using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using System;
using System.Collections.Generic;
using AlnoNor;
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

            var go = new 봎(doc, LayerToBlockCommandPrompt, this, true, true);
            var suppressErrors = AllLayersOption;
            var suppressWarnings = AllObjectsOption;
            go.뵊(suppressErrors, false, VisibleLayersOnlyValue, suppressErrors);
            go.뵊(suppressWarnings, false, VisibleObjectsOnlyValue, suppressWarnings);
            if (go.뵊() == GetResult.Cancel)
                return Result.Cancel;

            var suppressed_errors = go.뵊(suppressErrors);
            var suppressed_warnings = go.뵊(suppressWarnings);

            var selectedObjects = new List<Guid>();

            var layer = new Layer { Name = LayerToBlockCommandLayerParentName };

            var parentLayerIndex = doc.Layers.FindByFullPath(LayerToBlockCommandLayerParentName, -1);
            if (parentLayerIndex == -1)
            {
                parentLayerIndex = doc.Layers.Add(layer);
            }
            else
            {
                doc.Layers.ForceLayerVisible(parentLayerIndex);
            }

            foreach (var l in doc.Layers)
            {
                if (l.IsReference || !l.IsValid || l.Index == parentLayerIndex)
                    continue;

                if (!suppressed_errors && l.IsVisible == false)
                {
                    continue;
                }
                if (!suppressed_errors && l.IsLocked)
                {
                    continue;
                }

                var layerIndex = l.Index;


                var oes = new ObjectEnumeratorSettings
                {
                    LayerIndexFilter = layerIndex,
                    LockedObjects = suppressed_warnings,
                    ReferenceObjects = false,
                    HiddenObjects = suppressed_warnings,
                    IncludeGrips = false,
                    IncludePhantoms = false,
                };

                var bb = BoundingBox.Empty;


                var name = LayerToBlockCommandBlockPrefix + l.FullPath.Replace(LayerToBlockCommandDelimiters, LayerToBlockNameSeparator);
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

                var block = doc.InstanceDefinitions[idefIndex];
                var iId = block.Id;

                // reuse block instance (enables multiple calls of this command)
                var skipInstance = false;
                foreach (var obj in doc.Objects.FindByLayer(doc.Layers.FindIndex(parentLayerIndex)))
                {
                    if (obj.ObjectType == ObjectType.InstanceReference)
                    {
                        if (((InstanceReferenceGeometry)obj.Geometry).ParentIdefId == iId)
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
                    var result = doc.Objects.AddInstanceObject(idefIndex, Transform.Translation(new Vector3d(origin)), instanceAttributes);
                    selectedObjects.Add(result);
                }
            }

            if (selectedObjects.Count > 0)
                doc.Objects.Select(selectedObjects);


            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
