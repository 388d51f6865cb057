namespace AlnoNor {
   internal readonly struct LabelItem : ILayoutItem {
      private readonly LabelWidget label;

      public int GetOrder() {
         return label.GetOrder();
      }

      public float GetWidth() {
         return label.GetWidth();
      }

      public float GetHeight() {
         return label.GetHeight();
      }

      public System.Drawing.PointF GetOffset() {
         return label.GetOffset();
      }

      public LabelItem(LabelWidget widget) {
         label = widget;
      }

      public void SetWidth(float width) {
         label.Resize(width, this.GetHeight());
      }

      public void SetOffset(float x, float y) {
         label.SetOffset(new System.Drawing.PointF(x, y));
      }
   }
}
