using System;
using Rhino;
using Rhino.Commands;
using AlnoNor.Common;

namespace AlnoNor.Commands.EditorCommands {
	[CommandStyle( Style.NotUndoable )]
	public class BlockDisableMenuButtonsCommand : Command {
		static BlockDisableMenuButtonsCommand _preTransCageScaleShearInstance;

		public BlockDisableMenuButtonsCommand() {
			Instance = this;
		}

		public override Guid Id => new Guid("{ED2441D9-72FD-4094-93F1-9A4BA486D0E4}");

		public static BlockDisableMenuButtonsCommand Instance {
			get => _preTransCageScaleShearInstance;
			private set => _preTransCageScaleShearInstance = value;
		}

		public override string EnglishName => Localization.CommandBlockDisableMenuButtonsName;

		protected override Result RunCommand( RhinoDoc doc, RunMode mode ) {
			bool disable = !UserSettings.GetSetting( SettingsBool.HideMenus );
			UserSettings.SetSetting( SettingsBool.HideMenus, disable, true );
			StatisticsUtility.sendUsage( UserInput.Ids.HideToobarButtons );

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
