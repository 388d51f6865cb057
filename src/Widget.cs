namespace AlnoNor {
   internal class Widget {
      private UsageId kind;
      private float width;
      private float height;
      private float borderWidth;
      private bool pressed;

      public static float Padding = 2.5f;

      private float cornerRadius = 4f;

      private bool standardShape = true;

      private readonly System.Drawing.Color badgeColor = System.Drawing.Color.FromArgb(250, 60, 60);
      protected System.Drawing.Color fillColor = System.Drawing.Color.White;
      protected System.Drawing.Color edgeColor = System.Drawing.Color.Black;

      private Placement placement = Placement.Full;
      private bool shown = true;

      public Widget(UsageId kind, int order) {
         this.SetKind(kind);
         this.order = order;
      }

      private readonly int order;

      public UsageId GetId() {
         return kind;
      }

      private void SetKind(UsageId value) {
         kind = value;
      }

      public bool IsPressed() {
         return pressed;
      }

      public void SetPressed(bool value) {
         pressed = value;
      }

      protected void SetSize(float newWidth, float newHeight, float radius = 4f, float border = 1.5f) {
         width = newWidth;
         height = newHeight;
         borderWidth = border;
         cornerRadius = radius;
      }

      public float GetWidth() {
         return width;
      }

      public float GetHeight() {
         return height;
      }

      public float GetCornerRadius() {
         return cornerRadius;
      }

      public float GetBorderWidth() {
         return borderWidth;
      }

      public void Arrange(System.Drawing.PointF origin, float scale) {
         float scaledWidth = width * scale;
         float scaledHeight = height * scale;

         System.Drawing.PointF topLeft = new System.Drawing.PointF(origin.X + this.GetOffset().X * scale, origin.Y + this.GetOffset().Y * scale);
         this.SetBounds(new System.Drawing.RectangleF(topLeft.X, topLeft.Y, scaledWidth, scaledHeight));

         this.SetCenter(new System.Drawing.PointF(topLeft.X + scaledWidth / 2f, topLeft.Y + scaledHeight / 2f));
      }

      public virtual void Draw(Rhino.Display.DisplayPipeline pipeline, float scale) {
         if (this.IsVisible()) {
            float scaledWidth = width * scale;
            float scaledHeight = height * scale;
            float scaledRadius = cornerRadius * scale;

            if (standardShape) {
               pipeline.DrawRoundedRectangle(this.GetCenter(), scaledWidth, scaledHeight, scaledRadius, fillColor, borderWidth * scale, edgeColor);
            } else {
               pipeline.DrawRoundedRectangle(new System.Drawing.PointF(this.GetCenter().X, this.GetCenter().Y + scaledHeight / 4f), scaledWidth, scaledHeight * 1.5f, scaledRadius,
                  fillColor, 0, edgeColor);
            }
         }
      }

      public void DrawBadge(Rhino.Display.DisplayPipeline pipeline, float scale) {
         if (this.IsVisible()) {
            float radius = 4f * scale;
            float diameter = radius * 2f;
            System.Drawing.PointF badgeCenter = new System.Drawing.PointF(this.GetBounds().Right - radius, this.GetBounds().Y + radius);
            pipeline.DrawRoundedRectangle(badgeCenter, diameter, diameter, diameter, badgeColor, 0f, badgeColor);
         }
      }

      public Placement GetPlacement() {
         return placement;
      }

      public void SetPlacement(Placement value) {
         placement = value;
      }

      public int GetOrder() {
         return order;
      }

      public bool IsVisible() {
         return shown && this.GetPlacement() > 0;
      }

      public void SetShown(bool value) {
         shown = value;
      }

      protected System.Drawing.RectangleF GetBounds() {
         return bounds;
      }

      private void SetBounds(System.Drawing.RectangleF value) {
         bounds = value;
      }

      protected System.Drawing.PointF GetCenter() {
         return center;
      }

      private void SetCenter(System.Drawing.PointF value) {
         center = value;
      }

      public System.Drawing.PointF GetOffset() {
         return offset;
      }

      public void SetOffset(System.Drawing.PointF value) {
         offset = value;
      }

      public static System.Drawing.SizeF MeasureText(string text, double textHeight, string fontName) {
         using (Rhino.Geometry.TextEntity entity = new Rhino.Geometry.TextEntity {
            PlainText = text,
            Font = new Rhino.DocObjects.Font(fontName),
            Plane = Rhino.Geometry.Plane.WorldXY,
            TextHeight = textHeight / 1.2
         }) {
            Rhino.Geometry.BoundingBox box = entity.GetBoundingBox(true);

            System.Drawing.SizeF size = new System.Drawing.SizeF((float)box.Diagonal.X, (float)box.Diagonal.Y);

            return size;
         }
      }

      private System.Drawing.RectangleF bounds;
      private System.Drawing.PointF center;
      private System.Drawing.PointF offset;

      public bool IsHit(System.Drawing.PointF point) {
         if (this.IsVisible()) {
            return this.GetBounds().Contains(point);
         }

         return false;
      }

      public static System.Drawing.Color GetBackgroundColor(EditKind editKind) {
         return editKind != EditKind.Block
            ? System.Drawing.Color.FromArgb(70, 90, 90)
            : System.Drawing.Color.FromArgb(70, 70, 90);
      }

      public void SetColors(System.Drawing.Color edge, System.Drawing.Color fill, bool standard) {
         edgeColor = edge;
         fillColor = fill;
         standardShape = standard;
      }
   }
}
