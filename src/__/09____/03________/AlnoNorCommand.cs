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

        public override string EnglishName =>
          뵊.봢.뵊() ? a.bl.봴볶() : a.bl.봁();

        protected override Result RunCommand(
          RhinoDoc doc,
          RunMode mode)
        {
            Result result = 뵊.뵏.뵊(doc, out var rhinoObject);

            if (result == Result.Success &&
                !new 봕.ai(doc, rhinoObject).봣())
                result = Result.Failure;

            return result;
        }

        public override Guid Id => new Guid(a.bl.봴뵝());
    }

    [CommandStyle(Style.Hidden | Style.DoNotRepeat | Style.NotUndoable)]
    public class AlnoNorCommand_Override : Command
    {
        public override Guid Id => new Guid(a.bl.봴뵂());
        public override string EnglishName => a.bl.봴봸();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var result = 뵊.뵏.뵊(doc, out var rhinoObject);

            if (result == Result.Success &&
                !new 봕.ai(doc, rhinoObject).봣())
                result = Result.Failure;

            return result;
        }
    }
}
