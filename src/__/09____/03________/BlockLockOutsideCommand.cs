using System;
using Rhino;
using Rhino.Commands;

namespace AlnoNor.Commands.EditorCommands
{
    /// <summary>
    /// 편집블록 바깥 객체 잠금
    /// </summary>
    [CommandStyle(Style.DoNotRepeat | Style.NotUndoable)]
    public class BlockLockHideOutsideCommand : Command
    {
        private static BlockLockHideOutsideCommand _instance;

        public BlockLockHideOutsideCommand()
        {
            Instance = this;
        }

        /// <summary>
        /// The only instance of the BlockLockHideOutsideCommand command.
        /// </summary>
        public static BlockLockHideOutsideCommand Instance
        {
            get => _instance;
            private set => _instance = value;
        }

        public override string EnglishName => a.bl.봴뵙();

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
                뵊.뵡.뵊(뵊.볺.바깥객체잠금);
                editor.봗().봚();
                return Result.Success;
            }
        }

        public override Guid Id => new Guid(a.bl.봴봐());
    }
}
