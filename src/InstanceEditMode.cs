using System.Linq;

namespace AlnoNor {
   internal class InstanceEditMode : EditMode {
      private readonly Editing.BlockEditSession context;
      private bool showNameTags;

      private readonly TransformGizmo baseFrame;
      private TransformGizmo pendingFrame;

      private InstanceNameTag[] nameTags;

      public override string GetCaption() {
         return (context.IsNestedInSameKind() ? Messages.NestedBlockEditCaption() : Messages.BlockEditCaption()) + string.Format(Strings.InstanceCountCaptionFormat(), context.GetInstanceBoundsCollector().GetInstanceCount());
      }

      public InstanceEditMode(Editing.BlockEditSession session)
         : base(session) {
         context = session;

         EditedBlock block = session.GetEditedBlock();

         this.GetAnchor().SetTransformedBox(block.GetDefinitionBounds(), block.GetInstanceBounds(), block.GetInstanceTransform());
         baseFrame = new TransformGizmo(block.GetInstanceTransform(), false);
      }

      public override void Reload() {
         showNameTags = Preferences.Get(Preference.ShowInstanceNames);
         nameTags = null;

         if (showNameTags) {
            this.BuildNameTags(context.GetStateTracker().EditableObjects());
         }

         this.GetAnchor().SetInstanceBoxes(context.GetInstanceBoundsCollector().GetInstanceBoxes());
      }

      public override void Refresh() {
         Rhino.DocObjects.RhinoObject[] objects = context.GetStateTracker().EditableObjects();
         this.GetAnchor().SetSelection(objects);

         if (showNameTags) {
            this.BuildNameTags(objects);
         }
      }

      public void SetPendingTransform(Rhino.Geometry.Transform transform) {
         pendingFrame?.Dispose();
         pendingFrame = transform.IsValid ? new TransformGizmo(transform, true) : null;
      }

      private void BuildNameTags(System.Collections.Generic.IEnumerable<Rhino.DocObjects.RhinoObject> objects) {
         System.Collections.Generic.List<InstanceNameTag> items = new System.Collections.Generic.List<InstanceNameTag>();

         foreach (Rhino.DocObjects.InstanceObject instance in objects.Where(obj => obj is Rhino.DocObjects.InstanceObject).Cast<Rhino.DocObjects.InstanceObject>()) {
            items.Add(new InstanceNameTag(instance));
         }

         nameTags = items.ToArray();
      }

      public override void Draw(Rhino.Display.DrawEventArgs e) {
         if (nameTags != null) {
            foreach (InstanceNameTag nameTag in nameTags) {
               nameTag.Draw(e);
            }
         }

         baseFrame?.Draw(e);
         pendingFrame?.Draw(e);
      }

      public override void Dispose() {
         base.Dispose();
         baseFrame.Dispose();
         pendingFrame?.Dispose();
      }
   }
}
