using System;
using Rhino;
using Rhino.Commands;

namespace AlnoNor.Commands.EditorCommands
{
    [CommandStyle(Style.NotUndoable)]
    public class ShowSameBlockCommand : Command
    {
        public ShowSameBlockCommand()
        {
            Instance = this;
        }

        public override Guid Id => new Guid(a.bl.봴봠());

        /// <summary>
        /// The only instance of the ShowSameBlockCommand command.
        /// </summary>
        public static ShowSameBlockCommand Instance { get; private set; }

        public override string EnglishName => a.bl.봴볭();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            뵊.뵡.뵊(뵊.볺.동일블록표시);
            var focus = 뵊.볶.뵊();

            if (focus?.봗().뵈() != true)
            {
                return Result.Nothing;
            }

            return Result.Success;
        }
    }
}
