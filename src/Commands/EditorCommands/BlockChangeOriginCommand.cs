/*
 * Starts origin editing for the current session, but only when it is an Editing.BlockEditSession.
 * Any other session type is treated like no session at all: the not-in-session message is printed
 * and Result.Nothing is returned. The confirmation text is printed after EditOrigin returns.
 */
using Rhino;
using Rhino.Commands;
using System;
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
			Editing.BlockEditSession blockSession = StateStack.Current() as Editing.BlockEditSession;
			if( blockSession != null ) {
				UsageReporter.Record( UsageId.ChangeBlockOrigin );
				blockSession.GetOriginEditor().EditOrigin();
				RhinoApp.WriteLine(Localization.CommandChangeOriginBlockOri);
				return Result.Success;
			}
			RhinoApp.WriteLine( Messages.NotInEditSession() );
			return Result.Nothing;
		}

		public override Guid Id => new Guid( "{13C829A1-DEC0-4B0A-ADCB-C9116DB7286B}" );
	}
}
