namespace 뵊 {
   internal readonly struct LabelItem : 뵔 {
      private readonly 봅 label;

      public int 뵊() {
         return label.ff();
      }

      public float 봕() {
         return label.봚();
      }

      public float 봚() {
         return label.뵆();
      }

      public System.Drawing.PointF 뵆() {
         return label.뵜();
      }

      public LabelItem(봅 widget) {
         label = widget;
      }

      public void 뵊(float width) {
         label.뵊(width, this.봚());
      }

      public void 뵊(float x, float y) {
         label.봕(new System.Drawing.PointF(x, y));
      }
   }
}
