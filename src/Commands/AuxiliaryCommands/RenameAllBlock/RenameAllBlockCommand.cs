using Eto.Forms;
using Rhino;
using Rhino.Commands;
using System;
using static BrariTix.BridaRia.Statics;

namespace AlnoNor.Commands.AuxiliaryCommands.RenameAllBlock
{
    public class RenameAllBlockCommand : Command
    {
        public override string EnglishName => RenameAllBlockCommandEnglishName;

        public override Guid Id => new Guid(RenameAllBlockCommandGuid);

        BlockRenameForm form;
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (form == null || form.IsDisposed)
            {
                UsageReporter.Record((UsageId)157);
                form = new BlockRenameForm(doc);
                form.Show();
            }
            else
            {
                form?.BringToFront();
            }


            return Result.Success;
        }
    }
}
