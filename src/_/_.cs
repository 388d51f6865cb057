using System.Linq;

namespace 뵊 {
   internal class 봷 : 볽 {
      private readonly global::봕.ai context;
      private bool showPreviews;

      private readonly 뵜 baseFrame;
      private 뵜 pendingFrame;

      private 볪[] previews;

      public override string GetCaption() {
         return (context.봽() ? 볱.봓() : 볱.볿()) + string.Format(a.bl.볺봘(), context.볦().봕());
      }

      public 봷(global::봕.ai e)
         : base(e) {
         context = e;

         볭 frame = e.뵣();

         this.GetAnchor().뵊(frame.볽(), frame.봴(), frame.뵊());
         baseFrame = new 뵜(frame.뵊(), false);
      }

      public override void Reload() {
         showPreviews = 봉.뵊(봁.볺);
         previews = null;

         if (showPreviews) {
            this.BuildPreviews(context.봕().뵣());
         }

         this.GetAnchor().뵊(context.볦().뵊());
      }

      public override void Refresh() {
         Rhino.DocObjects.RhinoObject[] objects = context.봕().뵣();
         this.GetAnchor().뵊(objects);

         if (showPreviews) {
            this.BuildPreviews(objects);
         }
      }

      public void 뵊(Rhino.Geometry.Transform transform) {
         pendingFrame?.Dispose();
         pendingFrame = transform.IsValid ? new 뵜(transform, true) : null;
      }

      private void BuildPreviews(System.Collections.Generic.IEnumerable<Rhino.DocObjects.RhinoObject> objects) {
         System.Collections.Generic.List<볪> items = new System.Collections.Generic.List<볪>();

         foreach (Rhino.DocObjects.InstanceObject instance in objects.Where(obj => obj is Rhino.DocObjects.InstanceObject).Cast<Rhino.DocObjects.InstanceObject>()) {
            items.Add(new 볪(instance));
         }

         previews = items.ToArray();
      }

      public override void Draw(Rhino.Display.DrawEventArgs e) {
         if (previews != null) {
            foreach (볪 preview in previews) {
               preview.뵊(e);
            }
         }

         baseFrame?.뵊(e);
         pendingFrame?.뵊(e);
      }

      public override void Dispose() {
         base.Dispose();
         baseFrame.Dispose();
         pendingFrame?.Dispose();
      }
   }
}
