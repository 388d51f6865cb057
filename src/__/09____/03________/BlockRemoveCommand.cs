using System;
using Rhino;
using Rhino.Commands;

namespace AlnoNor.Commands.EditorCommands
{
    [CommandStyle(Style.DoNotRepeat | Style.NotUndoable)]
    public class BlockRemoveCommand : Command
    {
        private static BlockRemoveCommand _instance;

        public BlockRemoveCommand()
        {
            Instance = this;
        }

        /// <summary>
        /// The only instance of the BlockRemoveCommand command.
        /// </summary>
        public static BlockRemoveCommand Instance
        {
            get => _instance;
            private set => _instance = value;
        }

        public override string EnglishName => a.bl.봴뵒();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            뵊.뵝 editor = 뵊.볶.뵊();

            if (editor == null)
            {
                RhinoApp.WriteLine(뵊.볱.볩());
                return Result.Nothing;
            }
            else
            {
                뵊.뵡.뵊(뵊.볺.블록제거);
                editor.뵈().봕();
                return Result.Success;
            }
        }

        public override Guid Id => new Guid(a.bl.봴뵁());
    }
}
