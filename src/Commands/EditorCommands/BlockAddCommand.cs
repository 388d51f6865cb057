/*
 * Runs the add-objects step of the edit session at the top of StateStack, if one exists. Without a
 * session it prints the not-in-session message and returns Result.Nothing. DoNotRepeat and
 * NotUndoable keep the command out of Enter-repeat and out of the undo list.
 */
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
			EditSession session = StateStack.Current();
			if( session != null ) {
				UsageReporter.Record( UsageId.AddBlock );
				session.GetAddObjectsStep().Run();
				return Result.Success;
			}
			RhinoApp.WriteLine( Messages.NotInEditSession() );
			return Result.Nothing;
		}

		public override Guid Id => new Guid( "{9e43a848-9078-4ff2-90f6-d9a21810452c}" );
	}
}
