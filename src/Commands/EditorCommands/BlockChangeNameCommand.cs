/*
 * Asks the current edit session's name handler to prompt for a new name. Success is returned once
 * the prompt call comes back, without checking how the prompt ended. Without a session, the
 * not-in-session message is printed and Result.Nothing is returned.
 */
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
			EditSession session = StateStack.Current();
			if( session != null ) {
				UsageReporter.Record( UsageId.ChangeBlockName );
				session.GetNameHandler().PromptForName();
				return Result.Success;
			}
			RhinoApp.WriteLine( Messages.NotInEditSession() );
			return Result.Nothing;
		}

		public override Guid Id => new Guid( "{520B2C93-5E2F-44C7-B322-3F4AFB911C2E}" );
	}
}
