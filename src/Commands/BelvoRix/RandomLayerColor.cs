/*
 * Gives every currently selected layer a new random color and then redraws the views. It returns
 * Success even when no layer is selected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.UI;

namespace AlnoNor.Commands.BelvoRix
{
    public class RandomLayerColor : Command
    {
        private static RandomLayerColor _instance;
        public RandomLayerColor()
        {
            // Records this object as the shared Instance that the static property returns.
            Instance = this;
        }

        public override Guid Id => new Guid(Strings.RandomLayerColorId());

        ///<summary>The only instance of the RandomLayerColor command.</summary>
        public static RandomLayerColor Instance
        {
            get { return _instance; }
            private set { _instance = value; }
        }

        public override string EnglishName => Strings.RandomLayerColorName();

        ///<returns>command result</returns>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            UsageReporter.Record((UsageId)213);

            List<int> layers;
            doc.Layers.GetSelected(out layers);
            if (layers.Count > 0)
            {
                // One generator serves the whole loop. Next(255) yields 0 to 254 for each channel,
                // and this FromArgb overload leaves alpha at 255.
                Random r = new Random();
                foreach(int layerIndex in layers)
                {
                    Color c = Color.FromArgb(r.Next(255), r.Next(255), r.Next(255));
                    Layer layer = doc.Layers[layerIndex];
                    // The layer read from the table is edited and then handed to Modify with its
                    // index, which applies the new color to the document.
                    layer.Color = c;
                    doc.Layers.Modify(layer, layerIndex, true);
                }
            }
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
