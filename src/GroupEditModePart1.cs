using System;

namespace 뵊
{
    internal abstract class 뵝
    {
        private readonly ushort id = 봭.뵊();
        private readonly 봒 kind;
        private readonly Rhino.RhinoDoc doc;
        private int index = -1;
        private 뵝 previous;
        private readonly 뵁 state;
        private readonly 봱 display;
        private readonly 뵎 objects;
        private readonly Rhino.DocObjects.ActiveSpace space;
        private readonly 뵒 watcher;
        private readonly 봼 restorer;

        #region properties
        
        public abstract 봹 뵊();

        public abstract 뵉 봕();

        public abstract 봧 봚();

        protected abstract System.Collections.Generic.IEnumerable<Guid> 뵆();

        public abstract 봂 봪();

        public abstract 봐 뵈();

        public abstract 볽 볽();
        
        public ushort 뵣()
        {
            return this.id;
        }

        public 봒 볨()
        {
            return this.kind;
        }

        public string 볪()
        {
            if (this.볨() != 봒.봕)
                return a.bl.뵆봤() + this.봚().뵊() + a.bl.뵆봆();
            else
                return a.bl.뵆볿() + this.봚().뵊() + a.bl.뵆봆();
        }

        public Rhino.RhinoDoc 봁()
        {
            return this.doc;
        }

        public int 봉()
        {
            return this.index;
        }

        private void SetIndex(int value)
        {
            this.index = value;
        }

        public 뵝 볦()
        {
            return this.previous;
        }

        private void SetPrevious(뵝 value)
        {
            this.previous = value;
        }

        public bool 봽()
        {
            return this.볦() != null && this.볦().볨() == this.볨();
        }

        public 뵁 봗()
        {
            return this.state;
        }

        public 봱 봎()
        {
            return this.display;
        }

        public 뵎 뵀()
        {
            return this.objects;
        }

        public Rhino.DocObjects.ActiveSpace 볧()
        {
            return this.space;
        }

        public 봼 봢()
        {
            return this.restorer;
        }

        #endregion properties

        public 뵝(봒 kind, Rhino.RhinoDoc doc, Rhino.DocObjects.ActiveSpace space)
        {
            this.kind = kind;
            this.space = space;
            this.doc = doc;

            this.objects = new 뵎(this);
            this.state = new 뵁(this);
            this.display = new 봱(this);
            this.restorer = new 봼(this);
            this.watcher = new 뵒(this);
        }

        #region methods
        #region Methods
        public bool 볱()
        {
            using (new 볤.ag())
            {
                var result = true;

                this.BeginExit();

                try
                {
                    this.봢().봕();
                    this.뵔();

                    뵡.뵊(global::뵊.볺.GroupEditClosed);
                }
                catch (Exception e)
                {
                    Rhino.RhinoApp.WriteLine(a.bl.뵆뵗() + this.볪() + a.bl.뵆봜() + e.Message);
                    result = false;
                }
                finally
                {
                    this.FinishExit();
                }

                return result;
            }
        }

        public bool 봏()
        {
            using (new 볤.ag())
            {
                var result = true;

                this.BeginExit();

                try
                {
                    this.봢().봕();
                    this.뵜();

                    뵡.뵊(global::뵊.볺.GroupEditUndone);
                }
                catch (Exception e)
                {
                    Rhino.RhinoApp.WriteLine(a.bl.뵆뵛() + this.볪() + a.bl.뵆봜() + e.Message);
                    result = false;
                }
                finally
                {
                    this.FinishExit();
                }

                return result;
            }
        }

        public bool 볹()
        {
            using (new 볤.ag())
            {
                var result = true;

                try
                {
                    뵝 groupEdit;
                    this.SetIndex(볶.뵊(this, out groupEdit));
                    this.SetPrevious(groupEdit);

                    this.봁().Objects.UnselectAll();

                    this.봕().뵊(this.봉(), this.뵆(), true);

                    this.볺();

                    봌.뵊();
                    this.watcher.뵊();

                    뵡.뵊(global::뵊.볺.GroupEditReopened);
                }
                catch (Exception e)
                {
                    Rhino.RhinoApp.WriteLine(a.bl.뵆봻() + this.볪() + a.bl.뵆봜() + e.Message);
                    result = false;

                    if (!볶.뵊(this))
                        Rhino.RhinoApp.WriteLine(a.bl.뵆봑() + this.볪() + a.bl.뵆봥());
                }

                return result;
            }
        }

        public bool 봣()
        {
            using (new 볤.ag())
            {
                var result = true;

                try
                {
                    using (new 봺.ae(a.bl.뵆봛() + this.볪() + a.bl.뵆봆(), this.봁()))
                        this.봁().AddCustomUndoEvent(a.bl.뵆봛() + this.볪() + a.bl.뵆봆(), this.OnEnterUndone, this);

                    뵝 groupEdit;
                    this.SetIndex(볶.뵊(this, out groupEdit));
                    this.SetPrevious(groupEdit);

                    봺.뵊(this.봁(), true);
                    this.봁().Objects.UnselectAll();

                    this.봕().뵊(this.봉(), this.뵆(), false);

                    this.봴();
                    global::뵊.봚.뵊().뵊(this);

                    this.봁().Views.Redraw();

                    봌.뵊();
                    this.watcher.뵊();
                }
                catch (Exception e)
                {
                    Rhino.RhinoApp.WriteLine(a.bl.뵆봻() + this.볪() + a.bl.뵆봜() + e.Message);
                    result = false;
                }

                return result;
            }
        }

        private void OnEnterUndone(object sender, Rhino.Commands.CustomUndoEventArgs args)
        {
            var state = args.Tag as 뵝;

            if (state != null && 볶.뵊() == state)
            {
                this.봏();
                args.Document.ClearRedoRecords();
            }
        }

        private void BeginExit()
        {
            this.watcher.봕();
        }

        private void FinishExit()
        {
            try
            {
                this.본();
            }
            catch (Exception e)
            {
                Rhino.RhinoApp.WriteLine(a.bl.뵆뵢() + this.볪() + a.bl.뵆봜() + e.Message);
            }
            finally
            {
                if (!볶.뵊(this))
                    Rhino.RhinoApp.WriteLine(a.bl.뵆봑() + this.볪() + a.bl.뵆봥());

                global::뵊.봚.뵊().뵊(this.볦());
                봺.뵊(this.봁(), false);
                this.봁().Views.Redraw();
            }
        }

        protected abstract void 본();

        protected abstract void 봴();

        protected abstract void 볺();

        protected abstract void 뵔();

        protected abstract void 뵜();

        #endregion Methods
        #endregion
    }
}
