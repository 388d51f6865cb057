/*
 * Rhino command that flips the stored preference for aligning the construction plane with a block,
 * but only while the current edit session is a block edit session; it then asks for a display
 * update, and otherwise prints a message and returns Nothing.
 */
using Rhino;
using Rhino.Commands;
using System;
using AlnoNor.Common;

namespace AlnoNor.Commands.EditorCommands {
	[CommandStyle( Style.DoNotRepeat | Style.NotUndoable )]
	public class AlignCPlaneWithBlockCommand : Command {
		static AlignCPlaneWithBlockCommand _instance;

		public AlignCPlaneWithBlockCommand() {
			// Instance holds whichever command object was constructed last.
			Instance = this;
		}

		public static AlignCPlaneWithBlockCommand Instance {
			get => _instance;
			private set => _instance = value;
		}

		public override string EnglishName =>
			Localization.CommandAlignCplaneWithBlockName;

		protected override Result RunCommand( RhinoDoc doc, RunMode mode ) {
			EditSession session = StateStack.Current();
			if( session is Editing.BlockEditSession ) {
				UsageReporter.Record( UsageId.AlignCPlaneWithBlock );
				bool alignCplane = Preferences.Get( Preference.AlignCPlaneWithBlock );
				// Each run inverts the stored value, so running twice restores it.
				Preferences.Set( Preference.AlignCPlaneWithBlock, !alignCplane, true );
				// Requests an update so the new setting takes effect.
				InstanceEditDC.Instance().RequestUpdate();
				return Result.Success;
			}
			RhinoApp.WriteLine( Messages.NotInEditSession() );
			return Result.Nothing;
		}

		/// <summary>
		/// The Id is fixed, so the command keeps one identity.
		/// </summary>
		public override Guid Id => new Guid( "{972D20D6-D849-446C-B8C3-241030DCD13E}" );
	}
}
