/*
 * Deletes the layers the user picks, after either moving their contents to a destination layer or
 * deleting them. One toggle governs objects inside block definitions and another governs ordinary
 * document objects; off means move and on means delete. A destination layer is asked for only when
 * at least one toggle is off. Block definitions are processed first, then document objects, then
 * the layers themselves. Redraw stays disabled throughout, and a summary message is built from the
 * counts.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using AlnoNor.Helpers;

namespace AlnoNor.Commands.AuxiliaryCommands
{
    public class DeleteLayerEnhanceCommand : Command
    {
        public override string EnglishName => CommandStatement.DeleteLayerEnhanceName();

        public override System.Guid Id => new System.Guid(CommandStatement.DeleteLayerEnhanceId());

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            int[] layerIndices;
            var getOptions = new OptionGetter(doc, CommandStatement.LayerOptionsPrompt(), this, true, true);
            string blockMembersOption = CommandStatement.BlockOption();
            string objectsOption = CommandStatement.NormalOption();
            getOptions.AddToggle(blockMembersOption, false, CommandStatement.ToggleOff(), CommandStatement.ToggleOn());
            getOptions.AddToggle(objectsOption, true, CommandStatement.ToggleOff(), CommandStatement.ToggleOn());

            if (getOptions.Get() == Rhino.Input.GetResult.Cancel)
                return Result.Cancel;

            bool deleteBlockMembers = getOptions.GetBool(blockMembersOption);
            bool deleteObjects = getOptions.GetBool(objectsOption);

            // Cancelling the layer dialog or choosing no layers ends the command before anything
            // changes.
            if (!Dialogs.ShowSelectMultipleLayersDialog(null, Briritix_Util.SelectLayersTitle(), false, out layerIndices) || layerIndices.Length == 0)
                return Result.Cancel;

            int destinationLayerIndex = -1;

            // Both operands are bool, so & gives the same result as &&. Example: Block off and
            // Objects on still asks for a destination, because block members must be moved
            // somewhere.
            if (!(deleteBlockMembers & deleteObjects))
            {
                bool setCurrent = false;
                // A cancelled dialog or a negative index returns before any change, so the move
                // branches never receive -1.
                if (!Dialogs.ShowSelectLayerDialog(ref destinationLayerIndex, Briritix_Util.SelectDestinationLayerTitle(), true, false, ref setCurrent) || destinationLayerIndex < 0)
                    return Result.Cancel;
            }

            UsageReporter.Record(UsageId.DeleteLayerEnhance);
            int modifiedCount = 0;
            int objectCount = 0;
            int deletedBlockCount = 0;
            // The finally block restores redraw even if an exception interrupts the edits.
            doc.Views.RedrawEnabled = false;
            try
            {
                // Move branch: every member's geometry is kept in its original order, and only
                // matching attributes get the destination layer. ModifyGeometry therefore receives
                // complete, parallel lists.
                if (!deleteBlockMembers)
                {
                    foreach (var iDef in doc.InstanceDefinitions)
                    {
                        bool modified = false;
                        var geometries = new List<GeometryBase>();
                        var attributes = new List<ObjectAttributes>();
                        foreach (var obj in iDef.GetObjects())
                        {
                            geometries.Add(obj.Geometry);
                            var attribute = obj.Attributes;
                            if (layerIndices.Contains(attribute.LayerIndex))
                            {
                                modified = true;
                                attribute.LayerIndex = destinationLayerIndex;
                            }
                            attributes.Add(attribute);
                        }
                        // Only definitions with at least one member on a chosen layer are
                        // rewritten and counted.
                        if (modified)
                        {
                            doc.InstanceDefinitions.ModifyGeometry(iDef.Index, geometries, attributes);
                            modifiedCount++;
                        }
                    }
                }
                else
                {
                    // Delete branch: members on chosen layers are left out of the lists. A
                    // definition left with no members is queued and deleted after the enumeration
                    // ends rather than during it.
                    var toBeDeletedBlocks = new List<InstanceDefinition>();
                    foreach (var iDef in doc.InstanceDefinitions)
                    {
                        bool modified = false;
                        var geometries = new List<GeometryBase>();
                        var attributes = new List<ObjectAttributes>();
                        foreach (var obj in iDef.GetObjects())
                        {
                            var attribute = obj.Attributes;
                            if (layerIndices.Contains(attribute.LayerIndex))
                                modified = true;
                            else
                            {
                                geometries.Add(obj.Geometry);
                                attributes.Add(attribute);
                            }
                        }
                        if (modified)
                        {
                            if (geometries.Count == 0)
                                toBeDeletedBlocks.Add(iDef);
                            else
                                doc.InstanceDefinitions.ModifyGeometry(iDef.Index, geometries, attributes);
                            // modifiedCount counts both trimmed and emptied definitions, and
                            // deletedBlockCount counts only the emptied ones. Example: three
                            // definitions touched, one of them emptied, gives 3 and 1.
                            modifiedCount++;
                        }
                    }
                    foreach (var iDef in toBeDeletedBlocks)
                    {
                        doc.InstanceDefinitions.Delete(iDef);
                    }
                    deletedBlockCount = toBeDeletedBlocks.Count;
                }

                if (!deleteObjects)
                {
                    foreach (var rObj in doc.Objects)
                    {
                        if (layerIndices.Contains(rObj.Attributes.LayerIndex))
                        {
                            rObj.Attributes.LayerIndex = destinationLayerIndex;
                            // CommitChanges writes the changed layer index back to the document
                            // object.
                            rObj.CommitChanges();
                            objectCount++;
                        }
                    }
                }
                else
                {
                    foreach (var rObj in doc.Objects)
                    {
                        if (layerIndices.Contains(rObj.Attributes.LayerIndex))
                        {
                            doc.Objects.Delete(rObj, true, true);
                            objectCount++;
                        }
                    }
                }

                // Layers are deleted last, once their block members and objects have been moved or
                // removed.
                foreach (int layerIdx in layerIndices)
                {
                    doc.Layers.Delete(layerIdx, true);
                }
            }
            finally
            {
                doc.Views.RedrawEnabled = true;
            }
            string message = CommandStatement.DefaultText();

            // When both toggles are on, the destination stays -1 and the name is empty. In that
            // case neither move format, the only ones that use it, is chosen.
            string layerName = destinationLayerIndex >= 0 ? doc.Layers[destinationLayerIndex].Name : string.Empty;
            if (!deleteBlockMembers)
                message += string.Format(Briritix_Util.BlocksMovedFormat(), modifiedCount, layerName);
            else
                message += string.Format(Briritix_Util.BlocksDeletedFormat(), modifiedCount, deletedBlockCount);

            message += CommandStatement.MessageSeparator();
            if (!deleteObjects)
                message += string.Format(Briritix_Util.ObjectsMovedFormat(), objectCount, layerName);
            else
                message += string.Format(Briritix_Util.ObjectsDeletedFormat(), objectCount);

            RhinoApp.WriteLine(message);

            return Result.Success;
        }
    }

}
