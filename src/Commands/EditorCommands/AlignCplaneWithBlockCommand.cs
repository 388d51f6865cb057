using Rhino;
using Rhino.Commands;
using System;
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
			뵊.뵝 bew = 뵊.볶.뵊();
			if( bew is 봕.ai ) {
				뵊.뵡.뵊( 뵊.볺.AlignCPlaneWithBlock );
				bool alignCplane = 뵊.봉.뵊( 뵊.봁.봿 );
				뵊.봉.뵊( 뵊.봁.봿, !alignCplane, true );
				뵊.봚.뵊().봪();
				return Result.Success;
			}
			RhinoApp.WriteLine( 뵊.볱.볩() );
			return Result.Nothing;
		}

		public override Guid Id => new Guid( "{972D20D6-D849-446C-B8C3-241030DCD13E}" );
	}
}
