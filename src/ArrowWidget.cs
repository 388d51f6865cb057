namespace AlnoNor {
   internal class ArrowWidget : Widget {
      private readonly float lineWidth;

      private readonly System.Drawing.Color normalColor = System.Drawing.Color.White;
      private readonly System.Drawing.Color expandedColor = System.Drawing.Color.GreenYellow;

      private bool expanded;

      public static ArrowWidget CreateEmpty() {
         return new ArrowWidget();
      }

      private ArrowWidget()
         : base(UsageId.Expand, -1) {
      }

      public bool IsExpanded() {
         return expanded;
      }

      public void SetExpanded(bool value) {
         expanded = value;
      }

      public ArrowWidget(float size, float thickness = 2f)
         : base(UsageId.Expand, -1) {
         this.SetSize(size, size, size, 1.5f);
         lineWidth = thickness;

         this.SetPlacement(Placement.Full);
      }

      public override void Draw(Rhino.Display.DisplayPipeline pipeline, float scale) {
         base.Draw(pipeline, scale);

         float thickness = lineWidth * scale;
         float half = this.IsExpanded() ? -this.GetBounds().Width / 2f : this.GetBounds().Width / 2f;
         System.Drawing.PointF tip = new System.Drawing.PointF(this.GetCenter().X + half * 0.25f, this.GetCenter().Y);
         pipeline.Draw2dLine(tip, new System.Drawing.PointF(tip.X - half * 0.35f, tip.Y + half * 0.35f), this.IsExpanded() ? this.expandedColor : this.normalColor, thickness);
         pipeline.Draw2dLine(tip, new System.Drawing.PointF(tip.X - half * 0.35f, tip.Y - half * 0.35f), this.IsExpanded() ? this.expandedColor : this.normalColor, thickness);
      }

      public override string ToString() {
         return Strings.ArrowWidgetTypeName();
      }
   }
}
