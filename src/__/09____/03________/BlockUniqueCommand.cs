using System;
using Rhino;
using Rhino.Commands;

namespace AlnoNor.Commands.EditorCommands
{
    [CommandStyle(Style.DoNotRepeat | Style.NotUndoable)]
    public class BlockUniqueCommand : Command
    {
        public BlockUniqueCommand()
        {
            Instance = this;
        }

        /// <summary>
        /// The only instance of the BlockUniqueCommand command.
        /// </summary>
        public static BlockUniqueCommand Instance { get; private set; }

        public override string EnglishName => a.bl.봴볤();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (뵊.볶.뵊() is 봕.ai editor)
            {
                뵊.뵡.뵊(뵊.볺.블록고유화);
                editor.뵊(true);
                뵊.봚.뵊().봪();
                using (var group = new 뵊.봺.ae(a.bl.봴볲(), doc))
                {
                    doc.AddCustomUndoEvent(a.bl.봴볲(), this.OnUndo, editor);
                }

                RhinoApp.WriteLine(뵊.볱.봕볹());
                return Result.Success;
            }
            else
            {
                RhinoApp.WriteLine(뵊.볱.볩());
                return Result.Nothing;
            }
        }

        public override Guid Id => new Guid(a.bl.봴봭());

        private void OnUndo(object sender, CustomUndoEventArgs args)
        {
            if (args.Tag is 봕.ai editor)
            {
                editor.뵊(false);
                뵊.봚.뵊().봕().봗().뵆();
                ((뵊.뵝)editor).봁().ClearRedoRecords();
            }
        }
    }
}
