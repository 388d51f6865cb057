using Eto.Forms;
using Rhino;
using Rhino.Commands;
using System;
using AlnoNor.Services.Licensing;
using static BrariTix.BridaRia.Statics;

namespace AlnoNor.Commands.AuxiliaryCommands.RenameAllBlock
{
    public class RenameAllBlockCommand : Command
    {
        public override string EnglishName => RenameAllBlockCommandEnglishName;

        public override Guid Id => new Guid(RenameAllBlockCommandGuid);

        UI.Forms.RenameBlockForm form;
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (form == null || form.IsDisposed)
            {
                LicenseManager.TRACK((ushort)157);
                form = new UI.Forms.RenameBlockForm(doc);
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
