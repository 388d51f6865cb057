using Rhino;
using Rhino.Commands;
using System;
using AlnoNor.Editing;
using AlnoNor.Common;

namespace AlnoNor.Commands.EditorCommands {
	[CommandStyle( Style.DoNotRepeat | Style.NotUndoable )]
	public class AlignCPlaneWithBlockCommand : Command {
		static AlignCPlaneWithBlockCommand _instance;

		public AlignCPlaneWithBlockCommand() {
			Instance = this;
		}

		public static AlignCPlaneWithBlockCommand Instance {
			get => _instance;
			private set => _instance = value;
		}

		public override string EnglishName =>
			Localization.CommandAlignCplaneWithBlockName;

		protected override Result RunCommand( RhinoDoc doc, RunMode mode ) {
			Etc bew = EditUtility.GetEditClass();
			if( bew is Edit ) {
				StatisticsUtility.sendUsage( UserInput.Ids.AlignCPlaneWithBlock );
				bool alignCplane = UserSettings.GetSetting( SettingsBool.AlignCPlane );
				UserSettings.SetSetting( SettingsBool.AlignCPlane, !alignCplane, true );
				return Result.Success;
			}
			RhinoApp.WriteLine( EditUtility.ErrorNotInEdit() );
			return Result.Nothing;
		}

		public override Guid Id => new Guid( "{972D20D6-D849-446C-B8C3-241030DCD13E}" );
	}
}
