/*
 * Cancels and leaves the current edit session on StateStack. The result follows CancelAndExit:
 * Success when it returns true, Failure otherwise. With no session, usage is not recorded, the
 * not-in-session message is printed and Result.Nothing is returned.
 */
using Rhino;
using Rhino.Commands;
using System;
using AlnoNor.Common;

namespace AlnoNor.Commands.EditorCommands {
	[CommandStyle( Style.DoNotRepeat | Style.NotUndoable )]
	public class BlockCancelCommand : Command {
		static BlockCancelCommand _instance;

		public BlockCancelCommand() {
			Instance = this;
		}

		public static BlockCancelCommand Instance {
			get => _instance;
			private set => _instance = value;
		}

		public override string EnglishName => Localization.CommandCancelBlockName;

		protected override Result RunCommand( RhinoDoc doc, RunMode mode ) {
			EditSession session = StateStack.Current();
			if( session != null ) {
				UsageReporter.Record( UsageId.CloseBlock );
				if( session.CancelAndExit() ) {
					return Result.Success;
				}
				return Result.Failure;
			}
			RhinoApp.WriteLine( Messages.NotInEditSession() );
			return Result.Nothing;
		}

		public override Guid Id => new Guid( "{D95D9168-0436-4C14-B7EF-CE8150B46C4C}" );
	}
}
