/*
 * Hides every layer except the selected ones, and later restores the visibility that was saved
 * before isolating. Two static fields carry the saved state from Isolate to Restore. Isolate
 * records each layer's visibility and the current layer index only while no snapshot exists. As a
 * result, repeated Isolate calls keep the first snapshot until Restore clears it.
 */
using Rhino;
using System.Collections.Generic;
using AlnoNor;

namespace Utils
{
    static class IsolateLayerUtil
    {
        /// <summary>
        /// A value of -1 means no current layer was saved, and Restore then leaves the current
        /// layer unchanged.
        /// </summary>
        public static int SavedCurrentLayerIndex = -1;
        /// <summary>
        /// Maps each layer index to its saved visibility. When it is empty, there is nothing to
        /// restore.
        /// </summary>
        public static Dictionary<int, bool> layerVisibility = new Dictionary<int, bool>();
        public static void Isolate(RhinoDoc doc)
        {
            if (SaveVisibilityAndGetSelected(doc, out var selectedIndices))
            {
                // Redraw stays off during the loop so the views refresh once after all layers have
                // changed.
                doc.Views.RedrawEnabled = false;
                foreach (var layer in doc.Layers)
                {
                    layer.IsVisible = selectedIndices.Contains(layer.Index);
                }
                doc.Views.RedrawEnabled = true;
                doc.Views.Redraw();
                RhinoApp.WriteLine($"{selectedIndices.Count} 개의 레이어만 보이는 상태로 전환 됨");
            }
            else
            {
                RhinoApp.WriteLine("레이어를 선택하고 명령어를 다시 실행 하시오");
            }

        }

        public static void Restore(RhinoDoc doc)
        {
            if (!RestoreLayerVisibility(doc))
            {
                RhinoApp.WriteLine(Strings.NoIsolatedLayerState());
            }
        }

        private static bool SaveVisibilityAndGetSelected(RhinoDoc doc, out List<int> selectedLayerIndexes)
        {
            // A snapshot is taken only when none exists yet and at least one layer is selected.
            if (layerVisibility.Count == 0 && doc.Layers.GetSelected(out selectedLayerIndexes) && selectedLayerIndexes.Count > 0)
            {
                foreach (var layer in doc.Layers)
                {
                    layerVisibility[layer.Index] = layer.IsVisible;
                }
                SavedCurrentLayerIndex = doc.Layers.CurrentLayerIndex;
            }
            // The result depends only on the current selection, so it is true even when no new
            // snapshot was taken.
            return doc.Layers.GetSelected(out selectedLayerIndexes) && selectedLayerIndexes.Count > 0;
        }

        private static bool RestoreLayerVisibility(RhinoDoc doc)
        {
            if (layerVisibility.Count == 0)
            {
                return false;
            }
            var restoredCount = 0;
            doc.Views.RedrawEnabled = false;
            foreach (KeyValuePair<int, bool> kv in layerVisibility)
            {
                // Saved indices with no matching layer are skipped.
                Rhino.DocObjects.Layer layer = doc.Layers.FindIndex(kv.Key);
                if (layer == null) continue;
                // Only layers whose visibility actually changes are counted in the message.
                if (layer.IsVisible != kv.Value)
                {
                    layer.IsVisible = kv.Value;
                    restoredCount++;
                }
            }
            if (SavedCurrentLayerIndex > -1)
            {
                doc.Layers.SetCurrentLayerIndex(SavedCurrentLayerIndex, true);
            }
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();
            // Clearing the snapshot lets the next Isolate call record a fresh one.
            layerVisibility.Clear();
            RhinoApp.WriteLine($"{restoredCount} 개의 레이어의 상태를 복구함");
            return true;
        }
    }
}
