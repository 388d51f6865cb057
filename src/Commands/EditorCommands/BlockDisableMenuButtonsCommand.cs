/*
 * Toggles both groups of on-screen block edit labels together. If either group is shown, both are
 * hidden; only when both are already hidden are both shown again. The overlay panel is then
 * invalidated and the views redrawn so the change appears at once, and the printed message reports
 * which way the toggle went.
 */
using System;
using Rhino;
using Rhino.Commands;
using AlnoNor.Common;

namespace AlnoNor.Commands.EditorCommands {
	[CommandStyle( Style.NotUndoable )]
	public class BlockDisableMenuButtonsCommand : Command {
		static BlockDisableMenuButtonsCommand _instance;

		public BlockDisableMenuButtonsCommand() {
			Instance = this;
		}

		public override Guid Id => new Guid("{ED2441D9-72FD-4094-93F1-9A4BA486D0E4}");

		public static BlockDisableMenuButtonsCommand Instance {
			get => _instance;
			private set => _instance = value;
		}

		public override string EnglishName => Localization.CommandBlockDisableMenuButtonsName;

		protected override Result RunCommand( RhinoDoc doc, RunMode mode ) {
			bool disable = Preferences.Get( Preference.ShowAddCancelLabels ) || Preferences.Get( Preference.ShowRemoveRenameLabels );
			Preferences.Set( Preference.ShowAddCancelLabels, !disable, false );
			Preferences.Set( Preference.ShowRemoveRenameLabels, !disable, true );
			UsageReporter.Record( UsageId.HideToobarButtons );
			InstanceEditDC.Instance().GetOverlay().GetPanel().Invalidate();

			doc.Views.Redraw();

			if( disable ) {
				RhinoApp.WriteLine( Localization.CommandBlockDisableMenuButtonsOn );
			}
			else {
				RhinoApp.WriteLine( Localization.CommandBlockDisableMenuButtonsOff );
			}

			return Result.Success;
		}
	}
}
