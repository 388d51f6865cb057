using Rhino;
using Rhino.Commands;
using System;
using static BrariTix.BridaRia.Statics;

namespace AlnoNor.Commands.AuxiliaryCommands
{
    [CommandStyle(Style.Transparent | Style.DoNotRepeat)]
    public class LayerVisibleInvertCommand : Command
    {
        public LayerVisibleInvertCommand()
        {
            Instance = this;
        }

        public override Guid Id
        {
            get { return new Guid(LayerVisibleInvertCommandGuid); }
        }

        private static LayerVisibleInvertCommand _instance;
        public static LayerVisibleInvertCommand Instance
        {
            get { return _instance; }
            private set { _instance = value; }
        }

        public override string EnglishName
        {
            get { return LayerVisibleInvertCommandEnglishName; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record((UsageId)154);

            doc.Views.RedrawEnabled = false;
            foreach (var layer in doc.Layers)
            {
                layer.IsVisible = !layer.IsVisible;
            }
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
