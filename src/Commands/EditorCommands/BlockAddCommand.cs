using Rhino;
using Rhino.Commands;
using System;
using AlnoNor.Common;

namespace AlnoNor.Commands.EditorCommands {
	[CommandStyle( Style.DoNotRepeat | Style.NotUndoable )]
	public class BlockAddCommand : Command {
		static BlockAddCommand _instance;

		public BlockAddCommand() {
			Instance = this;
		}

		public static BlockAddCommand Instance {
			get => _instance;
			private set => _instance = value;
		}

		public override string EnglishName =>
			Localization.CommandAddBlockName;

		protected override Result RunCommand( RhinoDoc doc, RunMode mode ) {
			뵊.뵝 bew = 뵊.볶.뵊();
			if( bew != null ) {
				뵊.뵡.뵊( 뵊.볺.AddBlock );
				bew.봪().봕();
				return Result.Success;
			}
			RhinoApp.WriteLine( 뵊.볱.볩() );
			return Result.Nothing;
		}

		public override Guid Id => new Guid( "{9e43a848-9078-4ff2-90f6-d9a21810452c}" );
	}
}
