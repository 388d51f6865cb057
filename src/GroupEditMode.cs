namespace AlnoNor {
   internal class GroupEditMode : EditMode {
      private readonly GroupEditSession context;

      public GroupEditMode(GroupEditSession session)
         : base(session) {
         context = session;
      }

      public override string GetCaption() {
         if (!context.IsNestedInSameKind()) {
            return Messages.GroupEditCaption();
         }
         return Messages.NestedGroupEditCaption();
      }

      public override void Refresh() {
         Rhino.DocObjects.RhinoObject[] objects = context.GetStateTracker().EditableObjects();
         this.GetAnchor().SetSelection(objects);

         if (context.GetDocument().Views.ActiveView == null) {
            return;
         }
         this.GetAnchor().SetSelectionInPlane(context.GetDocument().Views.ActiveView.ActiveViewport, objects);
      }

      public override void Reload() {
         this.Refresh();
      }

      public override void Draw(Rhino.Display.DrawEventArgs e) {

      }
   }
}
