using System;
using Rhino;
using Rhino.Commands;

namespace AlnoNor.Commands.EditorCommands
{
    /// <summary>
    /// 블록 변경사항 저장
    /// </summary>
    [CommandStyle(Style.DoNotRepeat | Style.NotUndoable)]
    public class BlockSaveCommand : Command
    {
        private static BlockSaveCommand _instance;

        public BlockSaveCommand()
        {
            Instance = this;
        }

        /// <summary>
        /// The only instance of the BlockSaveCommand command.
        /// </summary>
        public static BlockSaveCommand Instance
        {
            get => _instance;
            private set => _instance = value;
        }

        public override string EnglishName => a.bl.봴봺();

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
                뵊.뵡.뵊(뵊.볺.블록저장);

                if (editor.볱()) return Result.Success;
                return Result.Failure;
            }
        }

        public override Guid Id => new Guid(a.bl.봴뵎());
    }
}
