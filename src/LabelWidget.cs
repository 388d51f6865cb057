namespace AlnoNor {
   // Label / Text Box
   internal class LabelWidget : Widget {
      private static readonly float FullWidth = 106f;
      private static readonly float HalfWidth = (FullWidth / 2f) - Padding / 2f;

      private static readonly float SideWidth = 52f;

      private static readonly string FontName = Strings.LabelFont();
      private static readonly string BoldFontName = Strings.LabelWidgetBoldFontName();

      private static readonly System.Drawing.Color versionColor = System.Drawing.Color.FromArgb(100, 100, 100);

      private readonly bool showVersion;
      private readonly float textHeight;
      private string text;

      private System.Drawing.Color textColor;

      private readonly float textOffset;
      private readonly string fontName;

      public static string GetFontName() {
         return FontName;
      }

      public static string GetBoldFontName() {
         return BoldFontName;
      }

      private static float GetMinWidth(Placement placement) {
         switch (placement) {
            case Placement.Full:
               return FullWidth;
            case Placement.Half:
            case Placement.HalfOther:
               return HalfWidth;
            case Placement.Side:
               return SideWidth;
            default:
               return FullWidth;
         }
      }

      public static LabelWidget CreateEmpty() {
         return new LabelWidget((UsageId)100, -1);
      }

      private LabelWidget(UsageId kind, int order)
         : base(kind, order) {

      }

      public LabelWidget(UsageId kind, float textHeight, int order, bool bold = false, float textOffset = 0f, bool showVersion = false)
      : base(kind, order) {
         this.textHeight = textHeight;
         this.fontName = bold ? GetBoldFontName() : GetFontName();
         this.textOffset = textOffset;
         this.showVersion = showVersion;
      }

      public void SetText(string value, System.Drawing.Color color, System.Drawing.Color edge) {
         text = value;
         textColor = color;
         edgeColor = edge;

         System.Drawing.SizeF textSize = Widget.MeasureText(value, this.textHeight, fontName);

         float minWidth = GetMinWidth(this.GetPlacement());
         this.SetSize(System.Math.Max(minWidth, textSize.Width + Padding * 2f),
            System.Math.Max(this.textHeight * 1.3f, textSize.Height) + Padding * 2f);
      }

      public void Resize(float newWidth, float newHeight) {
         this.SetSize(newWidth, newHeight, this.GetCornerRadius(), this.GetBorderWidth());
      }

      public override void Draw(Rhino.Display.DisplayPipeline pipeline, float scale) {
         float size = this.textHeight * scale;

         if (showVersion) {
            float height = this.GetHeight() * scale;
            float width = this.GetWidth() * scale;

            Rhino.Geometry.Point2d versionPoint =
                  new Rhino.Geometry.Point2d(this.GetCenter().X, this.GetCenter().Y + height * 1.38);

            System.Drawing.PointF framePoint = new System.Drawing.PointF(
               (float)versionPoint.X, (float)(this.GetCenter().Y + height * 1.1));

            pipeline.DrawRoundedRectangle(framePoint, width, height, this.GetCornerRadius() * scale, edgeColor, 0, edgeColor);
            base.Draw(pipeline, scale);
            pipeline.Draw2dText(Strings.PluginVersion(), versionColor, versionPoint, true, (int)(size * 0.6), GetFontName());

         }
         else {
            base.Draw(pipeline, scale);
         }
         pipeline.Draw2dText(text, textColor, new Rhino.Geometry.Point2d(this.GetCenter().X, this.GetCenter().Y + this.textOffset), true, (int)size, fontName);

      }

      public override string ToString() {
         return Strings.LabelWidgetTypePrefix() + text;
      }
   }
}
