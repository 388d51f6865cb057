namespace 뵊 {
   internal abstract class 볽 : System.IDisposable {
      private readonly 뵝 owner;
      private readonly 뵣 anchor;

      public abstract string GetCaption();

      public abstract void Refresh();

      public abstract void Draw(Rhino.Display.DrawEventArgs e);

      public abstract void Reload();

      public 뵣 GetAnchor() {
         return anchor;
      }

      public 뵝 GetOwner() {
         return owner;
      }

      public 볽(뵝 e) {
         owner = e;
         anchor = new 뵣(e);
      }

      public virtual void Dispose() {
         // no-op
      }
   }
}
