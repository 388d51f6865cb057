using Rhino;
using Rhino.DocObjects;
using Rhino.UI;

namespace 뵊
{
    internal class 봬 : 봧
    {
        private readonly 봟 editor;
        public override string 뵊()
        {
            return editor.뵣().봕();
        }
        public 봬(봟 e) : base(e)
        {
            editor = e;
        }
        protected override bool 뵊(out string e)
        {
            e = null;
            if (!Dialogs.ShowEditBox(볱.볼(), 볱.뵉(), 뵊(), false, out string newName))
            {
                return false;
            }
            if (newName == 뵊())
            {
                e = null;
                return true;
            }
            if (editor.봁().Groups.FindName(newName) != null)
            {
                Dialogs.ShowMessage(볱.봌(), 볱.봻());
                return false;
            }
            e = newName;
            RhinoApp.WriteLine(볱.뵉());
            return true;
        }
        protected override bool 뵊(string e)
        {
            return editor.봁().Groups.ChangeGroupName(editor.뵣().뵊(), e);
        }
    }
}
