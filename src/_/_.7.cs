namespace 뵊 {
   internal readonly struct LabelItem : 뵔 {
      private readonly LabelWidget label;

      public int 뵊() {
         return label.GetOrder();
      }

      public float 봕() {
         return label.GetWidth();
      }

      public float 봚() {
         return label.GetHeight();
      }

      public System.Drawing.PointF 뵆() {
         return label.GetOffset();
      }

      public LabelItem(LabelWidget widget) {
         label = widget;
      }

      public void 뵊(float width) {
         label.Resize(width, this.봚());
      }

      public void 뵊(float x, float y) {
         label.SetOffset(new System.Drawing.PointF(x, y));
      }
   }
}
