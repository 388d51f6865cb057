using System.Collections.Generic;
using System.Linq;

namespace 뵊 {
   internal class 뵈 {
      private static readonly float EdgeMargin = 5f;
      private static readonly float TopMargin = 15f;
      private static readonly float BottomMargin = 5f;
      public static readonly float dj = 2.5f;

      private readonly 봪 widgets;

      private System.Drawing.SizeF size;
      private bool expanded;

      public float Scale = 1f;

      public 뵈(봪 e) {
         widgets = e;
         e.뵊(this.ToggleExpanded);
      }

      private bool layoutDirty = true;

      public System.Drawing.SizeF GetSize() {
         return size;
      }

      private void SetSize(System.Drawing.SizeF value) {
         size = value;
      }

      public bool IsExpanded() {
         return expanded;
      }

      public void SetExpanded(bool value) {
         expanded = value;
      }

      private void Layout(볽 mode) {
         bool isSelectionMode = mode is 봾;
         this.Scale = 봉.뵊(봁.봏) ? 1.3f : 1f;

         bool firstPairShown = 봉.뵊(봁.뵊);
         widgets.볺().SetPlacement(firstPairShown ? isSelectionMode ? 봴.뵊 : 봴.뵆 : 봴.봪);
         widgets.봴().SetPlacement(isSelectionMode ? (봴)(-1) : firstPairShown ? 봴.봕 : 봴.봪);

         bool secondPairShown = 봉.뵊(봁.봚);
         widgets.볽().SetPlacement(secondPairShown ? 봴.봕 : 봴.봪);
         widgets.본().SetPlacement(secondPairShown ? 봴.뵆 : 봴.봪);

         bool modeShown = 봉.뵊(봁.봕);
         widgets.뵆().SetPlacement(modeShown ? 봴.뵊 : 봴.봪);

         bool stateShown = 봉.뵊(봁.뵆);
         widgets.cz().SetPlacement(isSelectionMode ? (봴)(-1) : stateShown ? 봴.뵊 : 봴.봪);

         bool lockShown = 봉.뵊(봁.봪);
         widgets.뵈().SetPlacement(isSelectionMode ? (봴)(-1) : lockShown ? 봴.뵊 : 봴.봪);

         bool optionShown = 봉.뵊(봁.봍);
         widgets.뵔().SetPlacement(isSelectionMode ? (봴)(-1) : optionShown ? 봴.뵊 : 봴.봪);

         bool extraShown = 봉.뵊(봁.볱);
         widgets.볨().SetPlacement(extraShown ? 봴.뵊 : 봴.봪);

         봽.뵊(widgets.봽(), w => w.SetShown(w.GetPlacement() != 봴.뵆 || this.IsExpanded()));

         widgets.볪().SetShown(봗.뵊());

         System.Drawing.Color background = 본.GetBackgroundColor(mode.GetOwner().볨());
         System.Drawing.Color foreground = System.Drawing.Color.White;
         System.Drawing.Color dimmed = System.Drawing.Color.LightGray;
         widgets.뵊().SetColors(background, foreground, true);

         widgets.봕().SetText(mode.GetCaption(), background, foreground);
         widgets.봕().SetColors(foreground, background, false);

         bool highlighted = mode.GetOwner().봚().봚();
         string statusText = mode.GetOwner().봚().뵊(봉.뵊(봁.봴));
         widgets.봚().SetText(statusText, highlighted ? System.Drawing.Color.GreenYellow : foreground, background);

         widgets.볺().SetText(볱.봕봏(), foreground, background);
         widgets.봴().SetText(볱.봏(), foreground, background);
         widgets.볽().SetText(볱.봪(), foreground, background);
         widgets.본().SetText(볱.뵏(), foreground, background);

         string modeText;
         switch (mode.GetOwner().봗().뵊()) {
            case 봰.뵊:
               modeText = 볱.뵃();
               break;
            case 봰.봕:
               modeText = 볱.봅();
               break;
            case 봰.봚:
               modeText = 볱.봮();
               break;
            case 봰.뵆:
               modeText = 볱.봦();
               break;
            case 봰.봪:
               modeText = 볱.봇();
               break;
            default:
               modeText = 볱.봅();
               break;
         }
         widgets.뵆().SetText(modeText, foreground, background);

         global::봕.ai instanceContext = mode.GetOwner() as global::봕.ai;
         if (instanceContext != null) {
            bool stateOn = instanceContext.볪().뵊();
            widgets.cz().SetText(stateOn ? 볱.뵙() : 볱.뵒(), stateOn ? System.Drawing.Color.GreenYellow : foreground, background);

            widgets.뵈().SetText(instanceContext.봁() ? 볱.봕봂() : 볱.봕봌(), instanceContext.봁() ? System.Drawing.Color.GreenYellow : foreground, background);

            bool optionOn = 봉.뵊(봁.봿);
            widgets.뵔().SetText(optionOn ? 볱.봕봼() : 볱.봕봧(), optionOn ? foreground : dimmed, background);
         }

         widgets.뵜().SetText(ProductInfo.UpdateAvailable ? 볱.봖() : 볱.봕뵙(), foreground, background);
         if (봗.뵊()) {
            widgets.볪().SetText(볱.봕(), System.Drawing.Color.Red, background);
         }

         widgets.볨().SetText(볱.볭(), foreground, background);

         widgets.뵣().SetText(볱.봕뵑(), foreground, background);

         IEnumerable<뵔> mainItems = widgets.봽().Where(w => w.IsVisible() && w.GetPlacement() == 봴.뵊 && w is 봅).Cast<봅>()
            .Select(w => (뵔)new LabelItem(w));
         if (firstPairShown && !isSelectionMode) {
            mainItems = mainItems.Append(new 봦(widgets.봴(), widgets.볺()));
         }
         if (secondPairShown) {
            mainItems = mainItems.Append(new 봦(widgets.볽(), widgets.본()));
         }
         뵔[] mainColumn = mainItems.OrderBy(item => item.뵊()).ToArray();

         뵔[] sideColumn = widgets.봽().Where(w => w.IsVisible() && w.GetPlacement() == 봴.뵆 && w is 봅).Cast<봅>()
            .Select(w => (뵔)new LabelItem(w)).OrderBy(item => item.뵊()).ToArray();

         float mainWidth = mainColumn.Max(item => item.봕());
         봽.뵊(mainColumn, item => item.뵊(mainWidth));

         float mainHeight = mainColumn.Sum(item => item.봚()) + dj * (mainColumn.Length - 1);

         widgets.뵊().SetExpanded(this.IsExpanded());
         if (this.IsExpanded()) {
            float sideWidth = sideColumn.Max(item => item.봕());

            float totalWidth = mainWidth + dj * 2f + sideWidth + widgets.뵊().봚();

            this.SetSize(new System.Drawing.SizeF(totalWidth, mainHeight));

            float y = 0;
            float lastY = 0;

            for (int i = 0; i < mainColumn.Length; i++) {
               mainColumn[i].뵊(0, y);
               lastY = y;

               y += mainColumn[i].봚() + dj;
            }
            widgets.뵊().봕(new System.Drawing.PointF(mainWidth + dj, lastY));

            float sideX = mainWidth + dj * 2f + widgets.뵊().봚();

            int firstAligned = System.Math.Max(0, mainColumn.Length - sideColumn.Length);
            float sideY = mainColumn[firstAligned].뵆().Y;
            for (int i = 0; i < sideColumn.Length; i++) {
               sideColumn[i].뵊(sideX, sideY);

               sideY += sideColumn[i].봚() + dj;
            }


         } else {
            float totalWidth = mainWidth + dj + widgets.뵊().봚();
            float totalHeight = mainHeight;

            this.SetSize(new System.Drawing.SizeF(totalWidth, totalHeight));

            float y = 0;

            for (int i = 0; i < mainColumn.Length; i++) {
               mainColumn[i].뵊(0, y);

               y += mainColumn[i].봚() + dj;
            }
            widgets.뵊().봕(new System.Drawing.PointF(mainWidth + dj, mainColumn[mainColumn.Length - 1].뵆().Y));
         }

         System.Drawing.PointF captionOffset = widgets.봕().뵜();
         captionOffset.X += dj * 4f;
         captionOffset.Y += dj * 3f;

         widgets.봕().뵊(mainWidth - dj * 8f, widgets.봕().뵆());
         widgets.봕().봕(captionOffset);
      }

      private void ToggleExpanded() {
         this.SetExpanded(!this.IsExpanded());
      }

      public void 뵆() {
         layoutDirty = true;
      }

      public void Draw(볽 mode, Rhino.Display.DrawEventArgs args) {
         if (layoutDirty) {
            this.Layout(mode);
            layoutDirty = false;
         }

         float scale = args.Display.DpiScale * this.Scale;

         System.Drawing.PointF origin;

         if (봉.뵊(봁.봁)) {
            origin = new System.Drawing.PointF(args.Viewport.Bounds.Left + EdgeMargin,
               args.Viewport.Bounds.Top + TopMargin * args.Display.DpiScale);
         } else if (봉.뵊(봁.봉)) {
            origin = new System.Drawing.PointF(args.Viewport.Bounds.Right - this.GetSize().Width * scale - EdgeMargin,
                  args.Viewport.Bounds.Top + TopMargin * args.Display.DpiScale);
         } else {
            System.Drawing.PointF anchor = mode.GetAnchor().뵊(args.Viewport);

            System.Drawing.SizeF scaledSize = new System.Drawing.SizeF(this.GetSize().Width * scale, this.GetSize().Height * scale);

            float x = System.Math.Min(System.Math.Max(args.Viewport.Bounds.Left + EdgeMargin, anchor.X - scaledSize.Width / 2f),
               args.Viewport.Bounds.Right - scaledSize.Width - EdgeMargin);

            float y = System.Math.Min(System.Math.Max(args.Viewport.Bounds.Top + TopMargin * args.Display.DpiScale, anchor.Y - dj * 10f - scaledSize.Height),
               args.Viewport.Bounds.Bottom - scaledSize.Height - BottomMargin);

            origin = new System.Drawing.PointF(x, y);
         }

         봽.뵊(widgets.봽().Where(w => w.IsVisible()), w => {
            w.Arrange(origin, scale);
            w.Draw(args.Display, scale);
         });

         if (ProductInfo.UpdateAvailable) {
            widgets.뵊().DrawBadge(args.Display, scale);
            widgets.뵜().DrawBadge(args.Display, scale);
         }

         if (봗.뵊()) {
            widgets.볪().DrawBadge(args.Display, scale);
         }
      }
   }
}
