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

        public override Guid Id => new Guid(LanguageManager.n(Commands.kө妾废永伹));

        public static ExportPerLayer Instance
        {
            get => _instance;
            private set => _instance = value;
        }

        public override string EnglishName => LanguageManager.n(Commands.kө标废伹);

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            WatermarkManager.CheckCommand(Commands.BelvoRix_ExportPerLayer);

            var layers = doc.Layers;
            var objects = doc.Objects;
            List<int> selectedLayers;
            if (layers.GetSelected(out selectedLayers) && 0 < selectedLayers.Count)
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), LanguageManager.n(Commands.kө髂珸殫伹));
                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);

                foreach (var index in selectedLayers)
                {
                    var layer = layers[index];
                    var rhObjs = objects.FindByLayer(layer);

                    if (null != rhObjs && 0 < rhObjs.Length)
                    {
                        objects.UnselectAll();
                        foreach (var rhObj in rhObjs)
                            objects.Select(new ObjRef(rhObj), true, true);
                        var file = Path.Combine(folder, layer.FullPath.Replace(LanguageManager.n(Commands.kө永杀殶伹), LanguageManager.n(Commands.kө霉殶伹)) + LanguageManager.n(Commands.kө珸杀伹));

                        try
                        {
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
                                RhinoApp.WriteLine(LanguageManager.n(Commands.kө髂模霈伹) + layer.FullPath + LanguageManager.n(Commands.kө髂珸显伹) + file);
                            else
                                RhinoApp.WriteLine(LanguageManager.n(Commands.kө珸模张伹) + layer.FullPath + LanguageManager.n(Commands.kө珸杀废伹));
                        }
                        catch
                        {
                            RhinoApp.WriteLine(LanguageManager.n(Commands.kө珸模张伹) + layer.FullPath + LanguageManager.n(Commands.kө髂珸殶伹));
                        }
                    }
                }

                objects.UnselectAll();
                Process.Start(folder);
            }
            else
            {
                RhinoApp.WriteLine(LanguageManager.n(Commands.kө髂珸永伹));
                return Result.Nothing;
            }

            return Result.Success;
        }
    }
}
