/*
 * Shows the preferences dialog and reopens it, after a warning, for as long as either exclusive
 * pair is left both on: dim-outside with hide-outside, or pin-top-left with pin-top-right. Once
 * neither pair conflicts, it records usage, invalidates the overlay panel, requests an update and
 * redraws the views so the new settings take effect.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace AlnoNor.Commands.EditorCommands
{
    /// <summary>
    /// 블록 편집기 설정
    /// </summary>
    [CommandStyle(Style.DoNotRepeat | Style.NotUndoable)]
    public class BriroNoSettingsCommand : Command
    {
        private static BriroNoSettingsCommand _instance;

        public BriroNoSettingsCommand()
        {
            Instance = this;
        }

        /// <summary>
        /// The only instance of the BriroNoSettingsCommand command.
        /// </summary>
        public static BriroNoSettingsCommand Instance
        {
            get => _instance;
            private set => _instance = value;
        }

        public override string EnglishName => Strings.BriroNoSettingsName();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Preferences.ShowDialog(Messages.IsKorean());

            // The loop exits only when neither pair conflicts, so the dialog keeps coming back
            // until the settings are consistent. The dim/hide pair is checked first: with both
            // pairs on, the pin warning appears only on a later pass.
            while (true)
            {
                bool firstConflict =
                    Preferences.Get(Preference.DimOutside) &&
                    Preferences.Get(Preference.HideOutside);
                bool secondConflict =
                    Preferences.Get(Preference.PinPanelTopLeft) &&
                    Preferences.Get(Preference.PinPanelTopRight);

                if (firstConflict)
                {
                    Dialogs.ShowMessage(Messages.DimAndHideOutsideExclusive(), Messages.DialogTitle());
                    Preferences.ShowDialog(Messages.IsKorean());
                }
                else if (secondConflict)
                {
                    Dialogs.ShowMessage(Messages.PinCornersExclusive(), Messages.DialogTitle());
                    Preferences.ShowDialog(Messages.IsKorean());
                }
                else
                {
                    break;
                }
            }

            UsageReporter.Record(UsageId.BriroNoSettings);
            InstanceEditDC.Instance().GetOverlay().GetPanel().Invalidate();
            InstanceEditDC.Instance().RequestUpdate(); // the session's box and labels read the settings again on the next idle
            doc.Views.Redraw();
            return Result.Success;
        }

        public override Guid Id => new Guid(Strings.BriroNoSettingsId());
    }
}
