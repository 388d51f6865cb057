using Rhino;
using System;
using Rhino.DocObjects;

namespace 뵊
{
    internal class 볩 : 봹
    {
        public 볩(봟 owner) : base(owner)
        {
        }

        public override 볲 뵊(Guid id)
        {
            return this.뵊(id, 볳.봚, true);
        }
    }
}
