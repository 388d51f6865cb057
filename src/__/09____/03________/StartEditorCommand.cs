using System;
using Rhino;
using Rhino.Commands;

namespace 뵊
{
    public class StartEditorCommand : Command
    {
        public override Guid Id => new Guid(a.bl.봴봫());

        public override string EnglishName => a.bl.봴뵑();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            뵡.뵊(볺.편집기시작);

            if (볶.뵆())
            {
                RhinoApp.WriteLine(a.bl.봴봰());
                return Result.Nothing;
            }

            var editor = new 뵙(doc);
            editor.뵊(-1);
            return Result.Success;
        }
    }
}
