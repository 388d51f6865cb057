namespace AlnoNor {
   internal abstract class EditMode : System.IDisposable {
      private readonly EditSession owner;
      private readonly BoundingBoxDisplay anchor;

      public abstract string GetCaption();

      public abstract void Refresh();

      public abstract void Draw(Rhino.Display.DrawEventArgs e);

      public abstract void Reload();

      public BoundingBoxDisplay GetAnchor() {
         return anchor;
      }

      public EditSession GetOwner() {
         return owner;
      }

      public EditMode(EditSession session) {
         owner = session;
         anchor = new BoundingBoxDisplay(session);
      }

      public virtual void Dispose() {
         // no-op
      }
   }
}
