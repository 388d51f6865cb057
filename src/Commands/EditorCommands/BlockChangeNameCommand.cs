using Rhino;
using Rhino.Commands;
using System;
using AlnoNor.Common;

namespace AlnoNor.Commands.EditorCommands {
	[CommandStyle( Style.DoNotRepeat | Style.NotUndoable )]
	public class BlockChangeNameCommand : Command {
		static BlockChangeNameCommand _instance;

		public BlockChangeNameCommand() {
			Instance = this;
		}

		public static BlockChangeNameCommand Instance {
			get => _instance;
			private set => _instance = value;
		}

		public override string EnglishName => Localization.CommandChangeBlockNameName;

		protected override Result RunCommand( RhinoDoc doc, RunMode mode ) {
			뵊.뵝 bew = 뵊.볶.뵊();
			if( bew != null ) {
				뵊.뵡.뵊( 뵊.볺.ChangeBlockName );
				bew.봚().뵆();
				return Result.Success;
			}
			RhinoApp.WriteLine( 뵊.볱.볩() );
			return Result.Nothing;
		}

		public override Guid Id => new Guid( "{520B2C93-5E2F-44C7-B322-3F4AFB911C2E}" );
	}
}
