using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Collections.Generic;
namespace 봕 {
  internal class ai : 뵊.뵝 {
    private readonly 뵊.볭 instanceData;
    private readonly 뵊.봠 placer;
    private readonly 뵊.볷 transformTracker;
    private Boolean isEnabled;
    private readonly 뵊.봧 editor;
    private readonly 뵊.뵉 objectTracker;
    private readonly 뵊.복 planeManager;
    private readonly 뵊.뵟 viewState;
    private readonly IEnumerable<Guid> instanceIds;
    private readonly 뵣 geometryEditor;
    private readonly 봉 secondaryEditor;
    private readonly 뵊.볽 display;
    private readonly 뵊.봹 handler;
    public 뵊.볭 뵣() {
      return this.instanceData;
    }

    public 뵊.봠 볨() {
      return this.placer;
    }

    public 뵊.볷 볪() {
      return this.transformTracker;
    }

    public Boolean 봁() {
      return this.isEnabled;
    }

    public void 뵊(Boolean e) {
      this.isEnabled = e;
    }

    public override 뵊.봧 봚() {
      return this.editor;
    }

    public override 뵊.뵉 봕() {
      return this.objectTracker;
    }

    public 뵊.복 봉() {
      return this.planeManager;
    }

    public 뵊.뵟 볦() {
      return this.viewState;
    }

    protected override IEnumerable<Guid> 뵆() {
      return this.instanceIds;
    }

    public override 뵊.봂 봪() {
      return this.geometryEditor;
    }

    public override 뵊.봐 뵈() {
      return this.secondaryEditor;
    }

    public override 뵊.볽 볽() {
      return this.display;
    }

    public override 뵊.봹 뵊() {
      return this.handler;
    }

    public ai(RhinoDoc doc, InstanceObject instance) : base(global::뵊.봒.봕, doc, ((RhinoObject) instance).Attributes.Space) {
      this.instanceData = new 뵊.볭(instance);
      this.handler = new 뵊.봹(this);
      this.viewState = new 뵊.뵟(this);
      this.placer = new 뵊.봠(this);
      this.transformTracker = new 뵊.볷(this);
      this.geometryEditor = new 뵣(this);
      this.secondaryEditor = new 봉(this);
      this.editor = new 볪(this);
      this.instanceIds = new Guid[] { ((ModelComponent) instance).Id };
      this.display = new 뵊.봷(this);
      this.objectTracker = new 뵊.뵉(this);
      this.planeManager = new 뵊.복(this);
      global::뵊.봺.봕(doc.NextUndoRecordSerialNumber);
    }

    protected override void 볺() {
      this.볦().봚();
      this.뵀().봚((IEnumerable<Guid>) this.봕().봪());
      this.뵀().봕((IEnumerable<Guid>) this.봕().뵆());
    }

    protected override void 봴() {
      this.봕().뵔();
      this.봎().뵊(false);
      this.볨().뵊(this.뵣());
      this.뵀().봕((IEnumerable<Guid>) this.봕().볽());
      this.볪().뵊(this.뵣().뵊());
      this.볦().봚();
      this.봉().뵊(base.봁());
      global::뵊.뵡.뵊((global::뵊.볺) 101);
      if(this.봽()) {
        global::뵊.뵡.뵊((global::뵊.볺) 104);
      }
    }

    protected override void 뵔() {
      RhinoObject[] selected = global::뵊.봤.뵊(this);
      global::뵊.봺.뵊(base.봁());
      this.geometryEditor.봕();
      this.secondaryEditor.봕();
      if(this.볪().뵊()) {
        this.봕().뵜();
        this.봎().뵊();
        this.뵀().봚(this.뵣().봚());
      }
      global::뵊.봤.뵊(this, selected);
      using(new 뵊.봺.ad(a.bl.뵔뵈() + base.볪(), base.봁())) {
        this.geometryEditor.봚();
        this.secondaryEditor.봚();
        global::뵊.봤.뵊(this, (IEnumerable<RhinoObject>) selected);
        if(0 != selected.Length) {
          this.볪().봚();
          this.봚().봪();
        }
      }
      global::뵊.봺.봕();
      this.뵀().뵊((IEnumerable<RhinoObject>) selected);
      RhinoApp.WriteLine(global::뵊.볱.봁());
    }

    protected override void 뵜() {
      global::뵊.봺.뵊(base.봁());
      this.geometryEditor.봕();
      this.뵀().뵊((IEnumerable<Guid>) this.봕().뵈());
      RhinoApp.WriteLine(global::뵊.볱.볪());
    }

    protected override void 본() {
      this.봉().봕(base.봁());
      this.봕().뵔();
      this.봕().뵜();
      this.봎().뵊();
      this.뵀().봚(this.뵣().봚());
      this.뵀().뵊((IEnumerable<Guid>) this.봕().봚());
    }
  }
}
