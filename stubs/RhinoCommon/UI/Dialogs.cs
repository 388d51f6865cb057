// Stand-in for the host's API (RhinoCommon): Rhino.UI dialogs, localization and the Eto main window.
// Every dialog prints what it shows and takes its answer from the typed input (see Rhino.Runtime.Host).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Rhino.DocObjects;
using Rhino.Runtime;

namespace Rhino.UI
{
    public enum ShowMessageButton { OK = 0, OKCancel = 1, YesNoCancel = 3, YesNo = 4 }
    public enum ShowMessageIcon { None = 0, Error = 0x10, Question = 0x20, Warning = 0x30, Information = 0x40 }
    public enum ShowMessageResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public static class Dialogs
    {
        /// <summary>Prints "title: message"; takes no input.</summary>
        public static ShowMessageResult ShowMessage(string message, string title)
        {
            RhinoApp.WriteLine($"{title}: {message}");
            return ShowMessageResult.OK;
        }

        /// <summary>Prints the message and, unless the only button is OK, takes the answer (Enter: the first button; Esc: Cancel or No).</summary>
        public static ShowMessageResult ShowMessage(string message, string title, ShowMessageButton buttons, ShowMessageIcon icon)
        {
            ShowMessage(message, title);
            var answers = buttons switch
            {
                ShowMessageButton.OKCancel => new[] { ShowMessageResult.OK, ShowMessageResult.Cancel },
                ShowMessageButton.YesNo => new[] { ShowMessageResult.Yes, ShowMessageResult.No },
                ShowMessageButton.YesNoCancel => new[] { ShowMessageResult.Yes, ShowMessageResult.No, ShowMessageResult.Cancel },
                _ => new[] { ShowMessageResult.OK }
            };
            if (answers.Length == 1) return ShowMessageResult.OK;
            return answers[AskButton(answers.Select(a => a.ToString()).ToArray(), 0, answers.Length - 1)];
        }

        /// <summary>Takes a button's name (or a unique start of it): Enter answers enterIndex, Esc or the end of input escIndex.</summary>
        internal static int AskButton(string[] names, int enterIndex, int escIndex)
        {
            while (true)
            {
                string token = Host.Next($"Answer ({string.Join("/", names)})", false);
                if (token == null) return escIndex;
                if (Host.IsEnter(token)) return enterIndex;
                var matches = Enumerable.Range(0, names.Length).Where(i => names[i].Equals(token, StringComparison.OrdinalIgnoreCase)).ToList();
                if (matches.Count == 0) matches = Enumerable.Range(0, names.Length).Where(i => Host.MatchesName(token, names[i])).ToList();
                if (matches.Count == 1) return matches[0];
                RhinoApp.WriteLine($"Unknown answer: {token}");
            }
        }

        /// <summary>Takes the new text as one token: Enter keeps the default, Esc cancels.</summary>
        public static bool ShowEditBox(string title, string message, string defaultText, bool multiline, out string text)
        {
            RhinoApp.WriteLine($"{title}: {message}");
            RhinoApp.WriteLine($"  Text: '{defaultText}'");
            string token = Host.Next("New text (Enter keeps it)", false);
            text = token == null ? null : Host.IsEnter(token) ? defaultText : token;
            return token != null;
        }

        /// <summary>
        /// Prints the numbered items with their states; takes number=true|false or Item=true|false (an item alone flips it)
        /// until Enter, which returns the states; Esc returns null.
        /// </summary>
        public static bool[] ShowCheckListBox(string title, string message, IList items, IList<bool> checkState)
        {
            var texts = items.Cast<object>().Select(i => i?.ToString() ?? "").ToList();
            var states = texts.Select((_, i) => checkState != null && i < checkState.Count && checkState[i]).ToArray();
            string Line(int i) => $"  [{i + 1}] [{(states[i] ? "x" : " ")}] {texts[i]}";
            string Squash(string s) => Regex.Replace(s, @"\s", "");
            RhinoApp.WriteLine($"{title}: {message}");
            for (int i = 0; i < texts.Count; i++) RhinoApp.WriteLine(Line(i));
            while (true)
            {
                string token = Host.Next("Item=true|false (Enter when done)", false);
                if (token == null) return null;
                if (Host.IsEnter(token)) return states;
                string name = Host.SplitOption(token, out string value);
                int index = int.TryParse(name, out int n) && n >= 1 && n <= texts.Count ? n - 1
                    : texts.FindIndex(t => string.Equals(t, name, StringComparison.OrdinalIgnoreCase) || string.Equals(Squash(t), Squash(name), StringComparison.OrdinalIgnoreCase));
                if (index < 0) { RhinoApp.WriteLine($"Unknown item: {name}"); continue; }
                if (value == null) states[index] = !states[index];
                else if (bool.TryParse(value, out bool b)) states[index] = b;
                else { RhinoApp.WriteLine($"An item takes true or false, not '{value}'."); continue; }
                RhinoApp.WriteLine(Line(index));
            }
        }

        /// <summary>Lists the layers, [x] marking the chosen ones and the current layer noted.</summary>
        static void PrintLayers(RhinoDoc doc, ICollection<int> chosen)
        {
            foreach (var layer in doc.Layers)
                RhinoApp.WriteLine($"  [{(chosen.Contains(layer.Index) ? "x" : " ")}] {layer.FullPath}{(layer.Index == doc.Layers.CurrentLayerIndex ? " (current)" : "")}");
        }

        /// <summary>The layer a token names: its full path, or its name when only one layer has it.</summary>
        static Layer FindLayer(RhinoDoc doc, string token)
        {
            var layer = doc.Layers.FindIndex(doc.Layers.FindByFullPath(token, -1));
            if (layer != null) return layer;
            var named = doc.Layers.Where(l => string.Equals(l.Name, token, StringComparison.OrdinalIgnoreCase)).ToList();
            if (named.Count == 1) return named[0];
            RhinoApp.WriteLine(named.Count == 0 ? $"Unknown layer: {token}" : $"Several layers are named {token}: type the full path.");
            return null;
        }

        /// <summary>Lists the layers and takes one layer name or full path; Enter keeps the layer given, Esc cancels.</summary>
        public static bool ShowSelectLayerDialog(ref int layerIndex, string title, bool showNewLayerButton, bool showSetCurrentButton, ref bool setCurrent)
        {
            var doc = RhinoDoc.ActiveDoc;
            RhinoApp.WriteLine(title + ":");
            PrintLayers(doc, new[] { layerIndex });
            while (true)
            {
                string token = Host.Next("Layer (name or full path)", false);
                if (token == null) return false;
                if (Host.IsEnter(token))
                {
                    if (doc.Layers.FindIndex(layerIndex) != null) return true;
                    RhinoApp.WriteLine("No layer chosen.");
                    continue;
                }
                var layer = FindLayer(doc, token);
                if (layer == null) continue;
                layerIndex = layer.Index;
                return true;
            }
        }

        /// <summary>Lists the layers and takes layer names or full paths (each flips its layer) until Enter; Esc cancels.</summary>
        public static bool ShowSelectMultipleLayersDialog(IEnumerable<int> defaultLayerIndices, string title, bool showNewLayerButton, out int[] layerIndices)
        {
            var doc = RhinoDoc.ActiveDoc;
            var chosen = new HashSet<int>((defaultLayerIndices ?? Enumerable.Empty<int>()).Where(i => doc.Layers.FindIndex(i) != null));
            RhinoApp.WriteLine(title + ":");
            PrintLayers(doc, chosen);
            while (true)
            {
                string token = Host.Next($"Layers (names or full paths, Enter when done; {chosen.Count} chosen)", false);
                if (token == null) { layerIndices = new int[0]; return false; }
                if (Host.IsEnter(token))
                {
                    layerIndices = doc.Layers.Select(l => l.Index).Where(chosen.Contains).ToArray();
                    return true;
                }
                var layer = FindLayer(doc, token);
                if (layer == null) continue;
                if (!chosen.Remove(layer.Index)) chosen.Add(layer.Index);
                RhinoApp.WriteLine($"  [{(chosen.Contains(layer.Index) ? "x" : " ")}] {layer.FullPath}");
            }
        }
    }

    public static class Localization
    {
        /// <summary>The stand-in runs in English (United States).</summary>
        public static int CurrentLanguageId => 1033;

        public static string LocalizeString(string english, int contextId) => english;

        public static string LocalizeString(string english, object assemblyOrObject, int contextId) => english;
    }

    public static class RhinoEtoApp
    {
        /// <summary>The Eto window standing for Rhino's main window.</summary>
        public static Eto.Forms.Window MainWindow { get; } = new RhinoMainWindow();

        sealed class RhinoMainWindow : Eto.Forms.Window
        {
            public RhinoMainWindow()
            {
                Title = "Rhino 8";
                Location = new Eto.Drawing.Point(0, 0);
                Size = new Eto.Drawing.Size(1600, 900);
                Open();
            }
        }
    }
}
