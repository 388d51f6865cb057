namespace 뵊 {
   // Label / Text Box
   internal class 봅 : 본 {
      private static readonly float FullWidth = 106f;
      private static readonly float HalfWidth = (FullWidth / 2f) - Padding / 2f;

      private static readonly float SideWidth = 52f;

      private static readonly string FontName = a.bl.봴();
      private static readonly string BoldFontName = a.bl.볺봨();

      private static readonly System.Drawing.Color captionColor = System.Drawing.Color.FromArgb(100, 100, 100);

      private readonly bool hasCaption;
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

      private static float GetMinWidth(봴 placement) {
         switch (placement) {
            case 봴.뵊:
               return FullWidth;
            case 봴.봕:
            case 봴.봚:
               return HalfWidth;
            case 봴.뵆:
               return SideWidth;
            default:
               return FullWidth;
         }
      }

      public static 봅 CreateEmpty() {
         return new 봅((볺)100, -1);
      }

      private 봅(볺 kind, int order)
         : base(kind, order) {

      }

      public 봅(볺 kind, float textHeight, int order, bool bold = false, float textOffset = 0f, bool hasCaption = false)
      : base(kind, order) {
         this.textHeight = textHeight;
         this.fontName = bold ? GetBoldFontName() : GetFontName();
         this.textOffset = textOffset;
         this.hasCaption = hasCaption;
      }

      public void SetText(string value, System.Drawing.Color color, System.Drawing.Color edge) {
         text = value;
         textColor = color;
         edgeColor = edge;

         System.Drawing.SizeF textSize = 본.뵊(value, this.textHeight, fontName);

         float minWidth = GetMinWidth(this.GetPlacement());
         this.SetSize(System.Math.Max(minWidth, textSize.Width + Padding * 2f),
            System.Math.Max(this.textHeight * 1.3f, textSize.Height) + Padding * 2f);
      }

      public void 뵊(float newWidth, float newHeight) {
         this.SetSize(newWidth, newHeight, this.GetCornerRadius(), this.GetBorderWidth());
      }

      public override void Draw(Rhino.Display.DisplayPipeline pipeline, float scale) {
         float size = this.textHeight * scale;

         if (hasCaption) {
            float height = this.뵆() * scale;
            float width = this.봚() * scale;

            Rhino.Geometry.Point2d captionPoint =
                  new Rhino.Geometry.Point2d(this.GetCenter().X, this.GetCenter().Y + height * 1.38);

            System.Drawing.PointF framePoint = new System.Drawing.PointF(
               (float)captionPoint.X, (float)(this.GetCenter().Y + height * 1.1));

            pipeline.DrawRoundedRectangle(framePoint, width, height, this.GetCornerRadius() * scale, edgeColor, 0, edgeColor);
            base.Draw(pipeline, scale);
            pipeline.Draw2dText(a.bl.뵆볷(), captionColor, captionPoint, true, (int)(size * 0.6), GetFontName());

         }
         else {
            base.Draw(pipeline, scale);
         }
         pipeline.Draw2dText(text, textColor, new Rhino.Geometry.Point2d(this.GetCenter().X, this.GetCenter().Y + this.textOffset), true, (int)size, fontName);

      }

      public override string ToString() {
         return a.bl.볺봲() + text;
      }
   }
}
