using System;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace 뵊
{
    internal class 봯 : 뵉
    {
        private readonly 봟 editor;
        public 봯(봟 e) : base(e)
        {
            editor = e;
        }
        public override void 뵊(System.Guid e)
        {
            base.뵊(e);
            if (editor.봽())
            {
                editor.볦().봕().뵊(e);
            }
        }
    }
}
