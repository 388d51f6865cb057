using System;
using Rhino;
using Rhino.Commands;

namespace AlnoNor.Commands.EditorCommands
{
    [CommandStyle(Style.NotUndoable)]
    public class DisableDoubleClickOpenGroupCommand : Command
    {
        public override Guid Id => new Guid(a.bl.봴볰());

        public override string EnglishName => a.bl.봴뵍();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            뵊.뵡.뵊(뵊.볺.더블클릭그룹편집);
            var state = 뵊.봉.뵊(뵊.봁.뵈);
            뵊.봉.뵊(뵊.봁.뵈, !state, true);

            if (!state)
            {
                RhinoApp.WriteLine(뵊.볱.봜());
            }
            else
            {
                RhinoApp.WriteLine(뵊.볱.볷());
            }

            return Result.Success;
        }
    }
}
