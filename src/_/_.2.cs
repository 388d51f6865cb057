namespace 뵊 {
   internal class 봾 : 볽 {
      private readonly 봟 context;

      public 봾(봟 e)
         : base(e) {
         context = e;
      }

      public override string GetCaption() {
         if (!context.봽()) {
            return 볱.뵗();
         }
         return 볱.봀();
      }

      public override void Refresh() {
         Rhino.DocObjects.RhinoObject[] objects = context.봕().뵣();
         this.GetAnchor().뵊(objects);

         if (context.봁().Views.ActiveView == null) {
            return;
         }
         this.GetAnchor().뵊(context.봁().Views.ActiveView.ActiveViewport, objects);
      }

      public override void Reload() {
         this.Refresh();
      }

      public override void Draw(Rhino.Display.DrawEventArgs e) {

      }
   }
}
