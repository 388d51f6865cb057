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
			bool disable = 뵊.봉.뵊( 뵊.봁.뵊 ) || 뵊.봉.뵊( 뵊.봁.봚 );
			뵊.봉.뵊( 뵊.봁.뵊, !disable, false );
			뵊.봉.뵊( 뵊.봁.봚, !disable, true );
			뵊.뵡.뵊( 뵊.볺.HideToobarButtons );
			뵊.봚.뵊().봕().봗().뵆();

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
