/*
 * Moves selected block instances, and the objects nested in their definitions, onto the one layer
 * picked in the layer panel. RunCommand finds the target layer and passes each instance to
 * ChangeLayer, which recurses through sub-objects and rewrites each block definition with the new
 * layers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;

namespace AlnoNor.Commands.AuxiliaryCommands
{
    public class BlockChangeLayerCommand : Command
    {
        public override string EnglishName => Strings.BlockChangeLayerName();

        protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
        {
            // Stays 0 when no layer is selected in the panel, so objects then go to the layer at
            // index 0.
            int layerIndex = 0;
            var result = RhinoGet.GetMultipleObjects(
                 Messages.SelectInstancesForLayerPrompt(),
                 true,
                 ObjectType.InstanceReference,
                 out var objects);

            List<int> layers = null;

            if (result == Result.Success)
            {
                UsageReporter.Record(UsageId.BlockChangeLayer);

                if (doc.Layers.GetSelected(out layers))
                {
                    // With two or more selected layers the command cancels before changing any
                    // object.
                    if (layers.Count == 1)
                    {
                        layerIndex = layers[0];
                    }
                    else
                    {
                        RhinoApp.WriteLine(Messages.SelectOneLayer());
                        return Result.Cancel;
                    }
                }

                foreach (var objRef in objects)
                {
                    this.ChangeLayer(doc, objRef.Object(), layerIndex);
                }
            }

            return result;
        }

        private void ChangeLayer(RhinoDoc doc, RhinoObject rhinoObject, int layerIndex)
        {
            if (rhinoObject is InstanceObject instance)
            {
                var subObjects = instance.GetSubObjects();

                // If the instance transform has no inverse, this instance and its contents are
                // left unchanged.
                if (!instance.InstanceXform.TryGetInverse(out var xform))
                {
                    return;
                }

                foreach (var obj in subObjects)
                {
                    // Recursing first relayers nested parts and rebuilds nested definitions before
                    // this level's geometry is moved.
                    this.ChangeLayer(doc, obj, layerIndex);

                    // Sub-objects arrive in world placement; the inverse maps them back to
                    // definition coordinates, so a block inserted at x=10 moves its parts back by
                    // 10.
                    obj.Geometry.Transform(xform);
                }

                instance.Attributes.LayerIndex = layerIndex;

                instance.CommitChanges();

                // Replaces the definition's contents, so every instance of this block shows the
                // new layers.
                doc.InstanceDefinitions.ModifyGeometry(
                    instance.InstanceDefinition.Index,
                    subObjects.Select(o => o.Geometry),
                    subObjects.Select(o => o.Attributes));
            }
            else
            {
                rhinoObject.Attributes.LayerIndex = layerIndex;
                rhinoObject.CommitChanges();
            }
        }

        public override Guid Id => new Guid(Strings.BlockChangeLayerId());
    }
}
