/*
 * Writes the objects of each layer selected in the layer list to its own 3dm file in a desktop
 * folder. For each selected layer that has objects, the selection is replaced by that layer's
 * objects. The document is then written with only selected objects included, so the selection
 * links the two steps. Afterwards nothing is left selected and the folder is opened.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.FileIO;

namespace AlnoNor.Commands.BelvoRix
{
    public class ExportPerLayer : Command
    {
        private static ExportPerLayer _instance;

        public ExportPerLayer()
        {
            Instance = this;
        }

        public override Guid Id => new Guid(LanguageManager.Get(Commands.ExportPerLayerId));

        public static ExportPerLayer Instance
        {
            get => _instance;
            private set => _instance = value;
        }

        public override string EnglishName => LanguageManager.Get(Commands.ExportPerLayerName);

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            WatermarkManager.ReportUsage(Commands.BelvoRix_ExportPerLayer);

            var layers = doc.Layers;
            var objects = doc.Objects;
            List<int> selectedLayers;
            // GetSelected must succeed and return at least one index. Otherwise the command
            // reports this and returns Nothing without creating the folder.
            if (layers.GetSelected(out selectedLayers) && 0 < selectedLayers.Count)
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), LanguageManager.Get(Commands.ExportPerLayerFolder));
                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);

                foreach (var index in selectedLayers)
                {
                    var layer = layers[index];
                    var rhObjs = objects.FindByLayer(layer);

                    // Layers without objects are skipped, so no file is written for them.
                    if (null != rhObjs && 0 < rhObjs.Length)
                    {
                        // Clearing first makes the file hold only this layer's objects and none
                        // left over from the previous layer.
                        objects.UnselectAll();
                        foreach (var rhObj in rhObjs)
                            objects.Select(new ObjRef(rhObj), true, true);
                        // The file name is the layer's full path with the configured delimiter
                        // swapped for the replacement text, so a child layer's name carries its
                        // parents.
                        var file = Path.Combine(folder, layer.FullPath.Replace(LanguageManager.Get(Commands.ExportPerLayerPathDelimiter), LanguageManager.Get(Commands.ExportPerLayerPathReplacement)) + LanguageManager.Get(Commands.ExportPerLayer3dmExtension));

                        try
                        {
                            // UpdateDocumentPath is false, so writing this copy does not change
                            // which file the open document is tied to.
                            var writingOption = new FileWriteOptions
                            {
                                WriteSelectedObjectsOnly = true,
                                IncludeHistory = false,
                                IncludePreviewImage = false,
                                IncludeRenderMeshes = false,
                                IncludeBitmapTable = false,
                                UpdateDocumentPath = false,
                            };

                            if (doc.Write3dmFile(file, writingOption))
                                RhinoApp.WriteLine(LanguageManager.Get(Commands.ExportPerLayerLayerPrefix) + layer.FullPath + LanguageManager.Get(Commands.ExportPerLayerExportedTo) + file);
                            else
                                RhinoApp.WriteLine(LanguageManager.Get(Commands.ExportPerLayerFailedPrefix) + layer.FullPath + LanguageManager.Get(Commands.ExportPerLayerFailedEnd));
                        }
                        catch
                        {
                            // Exceptions are caught per layer, so a failed write is reported and
                            // the remaining layers are still exported.
                            RhinoApp.WriteLine(LanguageManager.Get(Commands.ExportPerLayerFailedPrefix) + layer.FullPath + LanguageManager.Get(Commands.ExportPerLayerWriteFailedEnd));
                        }
                    }
                }

                objects.UnselectAll();
                Process.Start(folder);
            }
            else
            {
                RhinoApp.WriteLine(LanguageManager.Get(Commands.ExportPerLayerNoLayersSelected));
                return Result.Nothing;
            }

            return Result.Success;
        }
    }
}
