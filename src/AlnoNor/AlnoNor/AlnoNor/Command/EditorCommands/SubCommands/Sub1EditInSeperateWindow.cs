using Rhino.DocObjects;

namespace 뵊
{
    internal class 볮
    {
        private readonly 봟 editor;
        public 볮(봟 e)
        {
            editor = e;
        }
        public void 뵊()
        {
            if (editor.뵀().뵊(editor.뵣().봚(), out RhinoObject[] array))
            {
                봽.뵊(array, RemoveFromGroup);
            }
        }
        public void 봕()
        {
            RhinoObject[] array = editor.봕().뵣();
            if (array.Length < 2)
            {
                return;
            }
            봽.뵊(array, AddToGroup);
        }
        private void RemoveFromGroup(RhinoObject e)
        {
            e.Attributes.RemoveFromGroup(editor.뵣().뵊());
            e.CommitChanges();
            editor.봕().봕(e, 볳.봁, true, true);
        }
        private void AddToGroup(RhinoObject e)
        {
            e.Attributes.AddToGroup(editor.뵣().뵊());
            e.CommitChanges();
        }
    }
}
