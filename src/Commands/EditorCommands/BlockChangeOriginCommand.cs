using Rhino;
using Rhino.Commands;
using System;
using Edit = AlnoNor.Editing.Edit;
using AlnoNor.Common;

namespace AlnoNor.Commands.EditorCommands {
	[CommandStyle( Style.DoNotRepeat | Style.NotUndoable )]
	public class BlockChangeOriginCommand : Command {
		static BlockChangeOriginCommand _instance;

		public BlockChangeOriginCommand() {
			Instance = this;
		}

		public static BlockChangeOriginCommand Instance {
			get => _instance;
			private set => _instance = value;
		}

		public override string EnglishName => Localization.CommandChangeOriginBlockName;

		protected override Result RunCommand( RhinoDoc doc, RunMode mode ) {
			Edit bew = EditUtility.GetEditClass() as Edit;
			if( bew != null ) {
				StatisticsUtility.sendUsage( UserInput.Ids.ChangeBlockOrigin );
				bew.MoveOriginPointAction.DoClicked();
				RhinoApp.WriteLine(Localization.CommandChangeOriginBlockOri);
				return Result.Success;
			}
			RhinoApp.WriteLine( EditUtility.ErrorNotInEdit() );
			return Result.Nothing;
		}

		public override Guid Id => new Guid( "{13C829A1-DEC0-4B0A-ADCB-C9116DB7286B}" );
	}
}
