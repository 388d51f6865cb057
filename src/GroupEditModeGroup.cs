using System;
using System.Collections.Generic;

namespace 뵊
{
    internal class 봟 : 뵝
    {
        private readonly 봸 group;
        private readonly 봧 target;
        private readonly 봂 objectsTable;
        private readonly 봐 history;
        private readonly 볽 tools;
        private readonly 뵉 filter;
        private readonly 볮 changes;
        private readonly 뵠 preview;
        private readonly 봹 editState;
        private readonly uint undoSerialNumber;

        #region properties

        public new 봸 뵣()
        {
            return this.group;
        }

        public override 봧 봚()
        {
            return this.target;
        }

        public override 봂 봪()
        {
            return this.objectsTable;
        }

        public override 봐 뵈()
        {
            return this.history;
        }

        public override 볽 볽()
        {
            return this.tools;
        }

        protected override IEnumerable<Guid> 뵆()
        {
            return this.뵣().봚();
        }

        public override 뵉 봕()
        {
            return this.filter;
        }

        public new 볮 볨()
        {
            return this.changes;
        }

        public new 뵠 볪()
        {
            return this.preview;
        }

        public override 봹 뵊()
        {
            return this.editState;
        }

        #endregion properties

        public 봟(Rhino.RhinoDoc doc, int groupIndex, Rhino.DocObjects.RhinoObject[] objects, Rhino.DocObjects.ActiveSpace space)
            : base(봒.봚, doc, space)
        {
            this.group = new 봸(doc, groupIndex, objects);
            this.editState = new 볩(this);
            this.target = new 봬(this);
            this.tools = new 봾(this);
            this.objectsTable = new 봵(this);
            this.history = new 뵅(this);
            this.changes = new 볮(this);
            this.preview = new 뵠(this);
            this.undoSerialNumber = doc.NextUndoRecordSerialNumber;
            this.filter = new 봯(this);
            봺.봕(this.undoSerialNumber);
        }

        protected override void 볺()
        {
            this.볪().뵊();
            this.봎().뵊(false);
        }

        protected override void 봴()
        {
            this.볨().뵊();
            this.볪().뵊();
            this.봎().뵊(false);
            뵡.뵊(global::뵊.볺.GroupEditStarted);
            if (this.봽())
                뵡.뵊(global::뵊.볺.NestedGroupEditStarted);
        }

        protected override void 뵔()
        {
            if (this.봁().NextUndoRecordSerialNumber == this.undoSerialNumber + 1)
                봺.뵊(this.봁());

            if (this.봚().봚())
            {
                using (new 봺.ad(a.bl.뵔봕() + base.볪(), this.봁()))
                    this.봚().봪();
            }

            this.볨().봕();
        }

        protected override void 뵜()
        {
            this.뵔();
        }

        protected override void 본()
        {
            this.볪().봕();
            this.봕().뵜();
            this.봎().뵊();
            this.봁().Objects.UnselectAll();
        }
    }
}
