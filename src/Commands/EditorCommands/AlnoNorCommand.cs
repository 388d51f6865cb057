/*
 * Two Rhino commands, a visible one and a hidden alias with its own id and name, both pick a block
 * instance and open a block edit session on it. Each asks BlockEditUtility.PickInstanceToEdit for
 * the object and builds a BlockEditSession and calls Enter only when the pick returns Success. A
 * false return from Enter turns the result into Failure.
 */
using System;
using Rhino;
using Rhino.Commands;

namespace AlnoNor.Commands.EditorCommands
{
    [CommandStyle(Style.DoNotRepeat | Style.NotUndoable)]
    public class AlnoNorCommand : Command
    {
        private static AlnoNorCommand _instance;

        public AlnoNorCommand()
        {
            Instance = this;
        }

        /// <summary>
        /// The only instance of the AlnoNorCommand command.
        /// </summary>
        public static AlnoNorCommand Instance
        {
            get => _instance;
            private set => _instance = value;
        }

        /// <summary>
        /// The visible English name switches to the alternative string whenever
        /// RhinoVersion.IsOutdated returns true, while the command id stays the same.
        /// </summary>
        public override string EnglishName =>
          RhinoVersion.IsOutdated() ? Strings.AlnoNorAlternativeName() : Strings.AlnoNorName();

        protected override Result RunCommand(
          RhinoDoc doc,
          RunMode mode)
        {
            Result result = BlockEditUtility.PickInstanceToEdit(doc, out var rhinoObject);

            // A cancelled or failed pick returns its own result unchanged, and no session is
            // created.
            if (result == Result.Success &&
                !new Editing.BlockEditSession(doc, rhinoObject).Enter())
                result = Result.Failure;

            return result;
        }

        public override Guid Id => new Guid(Strings.AlnoNorId());
    }

    [CommandStyle(Style.Hidden | Style.DoNotRepeat | Style.NotUndoable)]
    public class AlnoNorCommand_Override : Command
    {
        public override Guid Id => new Guid(Strings.AlnoNorHiddenAliasId());
        public override string EnglishName => Strings.AlnoNorHiddenAliasName();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var result = BlockEditUtility.PickInstanceToEdit(doc, out var rhinoObject);

            if (result == Result.Success &&
                !new Editing.BlockEditSession(doc, rhinoObject).Enter())
                result = Result.Failure;

            return result;
        }
    }
}
