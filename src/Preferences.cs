namespace AlnoNor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using Rhino;
    using Rhino.UI;

    internal class Preferences
    {
        static readonly Dictionary<Preference, string> labels = new Dictionary<Preference, string>
        {
            { Preference.ShowAddCancelLabels, Strings.ShowAddEditLabelsOptionKorean() },
            { Preference.ShowOutsideModeLabel, Strings.ShowOutsideDisplayModeOptionKorean() },
            { Preference.ShowRemoveRenameLabels, Strings.ShowRemoveRenameLabelsOptionKorean() },
            { Preference.ShowOriginState, Strings.ShowBasePointChangedOptionKorean() },
            { Preference.ShowUniqueState, Strings.ShowBlockMadeUniqueOptionKorean() },
            { Preference.DisableDoubleClickGroupEdit, Strings.DisableDoubleClickGroupEditOptionKorean() },
            { Preference.CompactMode, Strings.CompactModeOptionKorean() },
            { Preference.DoubleClickCloses, Strings.DoubleClickClosesEditorOptionKorean() },
            { Preference.ShowInstanceNames, Strings.ShowBlockNamesOnInstancesOptionKorean() },
            { Preference.DimOutside, Strings.DimOutsideObjectsOptionKorean() },
            { Preference.HideOutside, Strings.HideOutsideObjectsOptionKorean() },
            { Preference.PinPanelTopLeft, Strings.PinPanelTopLeftOptionKorean() },
            { Preference.PinPanelTopRight, Strings.PinPanelTopRightOptionKorean() },
            { Preference.ThickBoundingBoxLines, Strings.ThickBoundingBoxLinesOptionKorean() },
            { Preference.AllowFullDisplayMode, Strings.AllowFullDisplayModeOptionKorean() },
            { Preference.OfferHiddenOutsideOnAdd, Strings.OfferHiddenLockedOutsideObjectsOptionKorean() },
            { Preference.ShowSaveHint, Strings.ShowSaveHintLabelOptionKorean() },
            { Preference.LargePanel, Strings.EnlargePanelOptionKorean() },
            { Preference.HideBoundingBox, Strings.HideBoundingBoxOptionKorean() },
            { Preference.ShowStatusDetails, Strings.DetailedStatusLabelOptionKorean() },
            { Preference.AlignCPlaneWithBlock, Strings.AlignCPlaneOnEditStartOptionKorean() },
            { Preference.ShowCPlaneState, Strings.ShowCPlaneAlignmentOptionKorean() },
            { Preference.ReservedC, Strings.ReservedOptionCKorean() },
        };
        static readonly Dictionary<Preference, string> alternateLabels = new Dictionary<Preference, string>
        {
            { Preference.ShowAddCancelLabels, Strings.ShowAddEditLabelsOption() },
            { Preference.ShowOutsideModeLabel, Strings.ShowOutsideDisplayModeOption() },
            { Preference.ShowRemoveRenameLabels, Strings.ShowRemoveRenameLabelsOption() },
            { Preference.ShowOriginState, Strings.ShowBasePointChangedOption() },
            { Preference.ShowUniqueState, Strings.ShowBlockMadeUniqueOption() },
            { Preference.DisableDoubleClickGroupEdit, Strings.DisableDoubleClickGroupEditOption() },
            { Preference.CompactMode, Strings.CompactModeOption() },
            { Preference.DoubleClickCloses, Strings.DoubleClickClosesEditorOption() },
            { Preference.ShowInstanceNames, Strings.ShowBlockNamesOnInstancesOption() },
            { Preference.DimOutside, Strings.DimOutsideObjectsOption() },
            { Preference.HideOutside, Strings.HideOutsideObjectsOption() },
            { Preference.PinPanelTopLeft, Strings.PinPanelTopLeftOption() },
            { Preference.PinPanelTopRight, Strings.PinPanelTopRightOption() },
            { Preference.ThickBoundingBoxLines, Strings.ThickBoundingBoxLinesOption() },
            { Preference.AllowFullDisplayMode, Strings.AllowFullDisplayModeOption() },
            { Preference.OfferHiddenOutsideOnAdd, Strings.OfferHiddenLockedOutsideObjectsOption() },
            { Preference.ShowSaveHint, Strings.ShowSaveHintLabelOption() },
            { Preference.LargePanel, Strings.EnlargePanelOption() },
            { Preference.HideBoundingBox, Strings.HideBoundingBoxOption() },
            { Preference.ShowStatusDetails, Strings.DetailedStatusLabelOption() },
            { Preference.AlignCPlaneWithBlock, Strings.AlignCPlaneOnEditStartOption() },
            { Preference.ShowCPlaneState, Strings.ShowCPlaneAlignmentOption() },
            { Preference.ReservedC, Strings.ReservedOptionC() },
        };
        const short HiddenDefaultOff = -2;
        const short HiddenDefaultOn = -1;
        const short ListedDefaultOn = 1;
        const short ListedDefaultOff = 2;
        static readonly Dictionary<Preference, short> kinds = new Dictionary<Preference, short>
        {
            { Preference.ShowAddCancelLabels, ListedDefaultOn },
            { Preference.ShowOutsideModeLabel, ListedDefaultOn },
            { Preference.ShowRemoveRenameLabels, ListedDefaultOff },
            { Preference.ShowOriginState, ListedDefaultOff },
            { Preference.ShowUniqueState, ListedDefaultOff },
            { Preference.DisableDoubleClickGroupEdit, ListedDefaultOff },
            { Preference.CompactMode, ListedDefaultOff },
            { Preference.DoubleClickCloses, ListedDefaultOff },
            { Preference.ShowStatusDetails, ListedDefaultOn },
            { Preference.ShowInstanceNames, ListedDefaultOff },
            { Preference.DimOutside, ListedDefaultOff },
            { Preference.HideOutside, ListedDefaultOff },
            { Preference.OutsideModeUnlocked, HiddenDefaultOff },
            { Preference.OutsideModeShown, HiddenDefaultOff },
            { Preference.AddObjectsMove, HiddenDefaultOff },
            { Preference.PinPanelTopLeft, ListedDefaultOff },
            { Preference.PinPanelTopRight, ListedDefaultOff },
            { Preference.Reserved17, HiddenDefaultOn },
            { Preference.Reserved18, HiddenDefaultOn },
            { Preference.ThickBoundingBoxLines, ListedDefaultOff },
            { Preference.OfferHiddenOutsideOnAdd, ListedDefaultOff },
            { Preference.AllowFullDisplayMode, ListedDefaultOn },
            { Preference.Reserved22, HiddenDefaultOn },
            { Preference.Reserved23, HiddenDefaultOn },
            { Preference.LargePanel, ListedDefaultOff },
            { Preference.ShowSaveHint, ListedDefaultOn },
            { Preference.Reserved26, HiddenDefaultOn },
            { Preference.HideBoundingBox, ListedDefaultOff },
            { Preference.AlignCPlaneWithBlock, ListedDefaultOff },
            { Preference.ShowCPlaneState, ListedDefaultOff },
            { Preference.ReservedC, ListedDefaultOn },
        };
        static string FilePath
        {
            get
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Strings.McNeelFolderName(), Strings.RhinocerosFolderName(), Strings.AlnoNorName());
                if (Rhino.Runtime.HostUtils.RunningOnOSX)
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), Strings.LibraryFolderName(), Strings.ApplicationSupportFolderName(), Strings.McNeelFolderName(), Strings.RhinocerosFolderName(), Strings.AlnoNorName());
                if (!Directory.Exists(folder))
                {
                    try { Directory.CreateDirectory(folder); }
                    catch { return Strings.Empty(); }
                }
                var file = Path.Combine(folder, Strings.SettingsFileName());
                if (!File.Exists(file))
                {
                    try { File.WriteAllText(file, Strings.Empty(), System.Text.Encoding.UTF8); }
                    catch { return Strings.Empty(); }
                }
                return file;
            }
        }
        static bool reload = true;
        static bool warn = true;
        static readonly bool[] values = CreateDefaults();
        static void ReportError(string path)
        {
            if (warn)
            {
                warn = false;
                Dialogs.ShowMessage(Messages.SettingsFileInaccessible() + path, Messages.DialogTitle());
            }
        }
        static void Load(bool[] target)
        {
            var path = FilePath;
            if (string.IsNullOrEmpty(path)) { ReportError(path); return; }
            try
            {
                var lines = File.ReadAllLines(path, System.Text.Encoding.UTF8);
                for (int i = 0, count = Math.Min(lines.Length, target.Length); i < count; i++)
                    if (lines[i].Contains('_'))
                        target[i] = lines[i].EndsWith(true.ToString());
            }
            catch
            {
                ReportError(path);
            }
        }
        static void Save(bool[] source)
        {
            var path = FilePath;
            if (string.IsNullOrEmpty(path)) { ReportError(path); return; }
            try
            {
                var lines = new string[source.Length];
                for (int i = 0; i < source.Length; i++)
                    lines[i] = string.Format(Strings.SettingsLineFormat(), i, source[i]);
                File.WriteAllLines(path, lines, System.Text.Encoding.UTF8);
            }
            catch
            {
                ReportError(path);
            }
        }
        static bool[] CreateDefaults()
        {
            var defaults = kinds.Select(entry => false).ToArray();
            foreach (var entry in kinds)
            {
                var enabled = Math.Abs(entry.Value) == 1;
                defaults[(int)entry.Key] = enabled;
            }
            return defaults;
        }
        public static bool Get(Preference option) => Get((int)option);
        static bool IsListed(Preference option) => kinds[option] > HiddenDefaultOn;
        private static bool Get(int index)
        {
            if (reload) { reload = false; Load(values); }
            return values[index];
        }
        public static void Set(Preference option, bool value, bool save = true) => Set((int)option, value, save);
        private static void Set(int index, bool value, bool save)
        {
            values[index] = value;
            if (save) { reload = true; Save(values); }
        }
        public static void ShowDialog(bool korean)
        {
            var title = korean ? Strings.SettingsDialogTitleKorean() : Strings.SettingsDialogTitle();
            var message = korean ? Strings.SelectOptionsPromptKorean() : Strings.SelectOptionsPrompt();
            var options = new List<Preference>();
            var states = new List<bool>();
            foreach (var option in Enum.GetValues(typeof(Preference)).Cast<Preference>())
                if (IsListed(option)) { options.Add(option); states.Add(Get(option)); }
            var result = Dialogs.ShowCheckListBox(title, message, options.Select(item => korean ? labels[item] : alternateLabels[item]).ToArray(), states);
            if (result != null)
                for (int i = 0; i < result.Length; i++)
                    if (i == result.Length - 1) Set(options[i], result[i], true);
                    else Set(options[i], result[i], false);
        }
    }
}
