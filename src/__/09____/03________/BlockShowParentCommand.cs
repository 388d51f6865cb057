using System;
using Rhino;
using Rhino.Commands;

namespace AlnoNor.Commands.EditorCommands
{
    public class BlockShowParentCommand : Command
    {
        public BlockShowParentCommand()
        {
            Instance = this;
        }

        public override Guid Id => new Guid(a.bl.봴볬());

        /// <summary>
        /// The only instance of the BlockShowParentCommand command.
        /// </summary>
        public static BlockShowParentCommand Instance { get; private set; }

        public override string EnglishName => a.bl.봴볳();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            뵊.뵡.뵊(뵊.볺.빠른상위표시);
            var editor = 뵊.볶.뵊();

            if (editor != null)
            {
                foreach (var entry in editor.봕().볺())
                {
                    if (entry.Value == 뵊.뵑.봕)
                    {
                        doc.Objects.Show(entry.Key, true);
                        doc.Objects.Lock(entry.Key, true);
                    }
                }
            }

            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
