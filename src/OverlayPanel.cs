using System.Collections.Generic;
using System.Linq;

namespace AlnoNor {
   internal class OverlayPanel {
      private static readonly float EdgeMargin = 5f;
      private static readonly float TopMargin = 15f;
      private static readonly float BottomMargin = 5f;
      public static readonly float Spacing = 2.5f;

      private readonly OverlayButtonManager buttons;

      private System.Drawing.SizeF size;
      private bool expanded;

      public float Scale = 1f;

      public OverlayPanel(OverlayButtonManager buttonManager) {
         buttons = buttonManager;
         buttonManager.SetOnMenuClicked(this.ToggleExpanded);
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

      private void Layout(EditMode mode) {
         bool isGroupEditMode = mode is GroupEditMode;
         this.Scale = Preferences.Get(Preference.LargePanel) ? 1.3f : 1f;

         bool addCancelShown = Preferences.Get(Preference.ShowAddCancelLabels);
         buttons.GetAddButton().SetPlacement(addCancelShown ? isGroupEditMode ? Placement.Full : Placement.Side : Placement.Hidden);
         buttons.GetCancelButton().SetPlacement(isGroupEditMode ? (Placement)(-1) : addCancelShown ? Placement.Half : Placement.Hidden);

         bool removeRenameShown = Preferences.Get(Preference.ShowRemoveRenameLabels);
         buttons.GetRemoveButton().SetPlacement(removeRenameShown ? Placement.Half : Placement.Hidden);
         buttons.GetRenameButton().SetPlacement(removeRenameShown ? Placement.Side : Placement.Hidden);

         bool outsideModeShown = Preferences.Get(Preference.ShowOutsideModeLabel);
         buttons.GetLockHideOutsideButton().SetPlacement(outsideModeShown ? Placement.Full : Placement.Hidden);

         bool originShown = Preferences.Get(Preference.ShowOriginState);
         buttons.GetOriginButton().SetPlacement(isGroupEditMode ? (Placement)(-1) : originShown ? Placement.Full : Placement.Hidden);

         bool uniqueShown = Preferences.Get(Preference.ShowUniqueState);
         buttons.GetUniqueButton().SetPlacement(isGroupEditMode ? (Placement)(-1) : uniqueShown ? Placement.Full : Placement.Hidden);

         bool cPlaneShown = Preferences.Get(Preference.ShowCPlaneState);
         buttons.GetCPlaneButton().SetPlacement(isGroupEditMode ? (Placement)(-1) : cPlaneShown ? Placement.Full : Placement.Hidden);

         bool saveHintShown = Preferences.Get(Preference.ShowSaveHint);
         buttons.GetSaveHintButton().SetPlacement(saveHintShown ? Placement.Full : Placement.Hidden);

         EnumerableExtensions.ForEach(buttons.GetButtons(), w => w.SetShown(w.GetPlacement() != Placement.Side || this.IsExpanded()));

         buttons.GetNoticeButton().SetShown(Notice.IsPending());

         System.Drawing.Color background = Widget.GetBackgroundColor(mode.GetOwner().GetKind());
         System.Drawing.Color foreground = System.Drawing.Color.White;
         System.Drawing.Color dimmed = System.Drawing.Color.LightGray;
         buttons.GetMenuButton().SetColors(background, foreground, true);

         buttons.GetHintsButton().SetText(mode.GetCaption(), background, foreground);
         buttons.GetHintsButton().SetColors(foreground, background, false);

         bool hasUserName = mode.GetOwner().GetNameHandler().HasUserDefinedName();
         string nameText = mode.GetOwner().GetNameHandler().GetDisplayName(Preferences.Get(Preference.ShowStatusDetails));
         buttons.GetSaveButton().SetText(nameText, hasUserName ? System.Drawing.Color.GreenYellow : foreground, background);

         buttons.GetAddButton().SetText(Messages.AddLabel(), foreground, background);
         buttons.GetCancelButton().SetText(Messages.CancelLabel(), foreground, background);
         buttons.GetRemoveButton().SetText(Messages.RemoveLabel(), foreground, background);
         buttons.GetRenameButton().SetText(Messages.RenameLabel(), foreground, background);

         string modeText;
         switch (mode.GetOwner().GetInstanceModeSwitch().CurrentMode()) {
            case OutsideMode.Locked:
               modeText = Messages.OutsideLocked();
               break;
            case OutsideMode.Hidden:
               modeText = Messages.OutsideHidden();
               break;
            case OutsideMode.Shown:
               modeText = Messages.OutsideShown();
               break;
            case OutsideMode.SameBlocksOnly:
               modeText = Messages.SameBlocksOnly();
               break;
            case OutsideMode.SameBlocksHidden:
               modeText = Messages.SameBlocksHidden();
               break;
            default:
               modeText = Messages.OutsideHidden();
               break;
         }
         buttons.GetLockHideOutsideButton().SetText(modeText, foreground, background);

         Editing.BlockEditSession blockSession = mode.GetOwner() as Editing.BlockEditSession;
         if (blockSession != null) {
            bool originChanged = blockSession.GetOriginEditor().HasTransform();
            buttons.GetOriginButton().SetText(originChanged ? Messages.OriginChanged() : Messages.OriginUnchanged(), originChanged ? System.Drawing.Color.GreenYellow : foreground, background);

            buttons.GetUniqueButton().SetText(blockSession.CreatesNewDefinition() ? Messages.UniqueOn() : Messages.UniqueOff(), blockSession.CreatesNewDefinition() ? System.Drawing.Color.GreenYellow : foreground, background);

            bool cPlaneAligned = Preferences.Get(Preference.AlignCPlaneWithBlock);
            buttons.GetCPlaneButton().SetText(cPlaneAligned ? Messages.CPlaneAligned() : Messages.CPlaneFree(), cPlaneAligned ? foreground : dimmed, background);
         }

         buttons.GetHelpButton().SetText(ProductInfo.UpdateAvailable ? Messages.UpdateAvailable() : Messages.HelpLabel(), foreground, background);
         if (Notice.IsPending()) {
            buttons.GetNoticeButton().SetText(Messages.NoticeTitle(), System.Drawing.Color.Red, background);
         }

         buttons.GetSaveHintButton().SetText(Messages.DoubleClickToSave(), foreground, background);

         buttons.GetSettingsButton().SetText(Messages.SettingsLabel(), foreground, background);

         IEnumerable<ILayoutItem> mainItems = buttons.GetButtons().Where(w => w.IsVisible() && w.GetPlacement() == Placement.Full && w is LabelWidget).Cast<LabelWidget>()
            .Select(w => (ILayoutItem)new LabelItem(w));
         if (addCancelShown && !isGroupEditMode) {
            mainItems = mainItems.Append(new LabelPair(buttons.GetCancelButton(), buttons.GetAddButton()));
         }
         if (removeRenameShown) {
            mainItems = mainItems.Append(new LabelPair(buttons.GetRemoveButton(), buttons.GetRenameButton()));
         }
         ILayoutItem[] mainColumn = mainItems.OrderBy(item => item.GetOrder()).ToArray();

         ILayoutItem[] sideColumn = buttons.GetButtons().Where(w => w.IsVisible() && w.GetPlacement() == Placement.Side && w is LabelWidget).Cast<LabelWidget>()
            .Select(w => (ILayoutItem)new LabelItem(w)).OrderBy(item => item.GetOrder()).ToArray();

         float mainWidth = mainColumn.Max(item => item.GetWidth());
         EnumerableExtensions.ForEach(mainColumn, item => item.SetWidth(mainWidth));

         float mainHeight = mainColumn.Sum(item => item.GetHeight()) + Spacing * (mainColumn.Length - 1);

         buttons.GetMenuButton().SetExpanded(this.IsExpanded());
         if (this.IsExpanded()) {
            float sideWidth = sideColumn.Max(item => item.GetWidth());

            float totalWidth = mainWidth + Spacing * 2f + sideWidth + buttons.GetMenuButton().GetWidth();

            this.SetSize(new System.Drawing.SizeF(totalWidth, mainHeight));

            float y = 0;
            float lastY = 0;

            for (int i = 0; i < mainColumn.Length; i++) {
               mainColumn[i].SetOffset(0, y);
               lastY = y;

               y += mainColumn[i].GetHeight() + Spacing;
            }
            buttons.GetMenuButton().SetOffset(new System.Drawing.PointF(mainWidth + Spacing, lastY));

            float sideX = mainWidth + Spacing * 2f + buttons.GetMenuButton().GetWidth();

            int firstAligned = System.Math.Max(0, mainColumn.Length - sideColumn.Length);
            float sideY = mainColumn[firstAligned].GetOffset().Y;
            for (int i = 0; i < sideColumn.Length; i++) {
               sideColumn[i].SetOffset(sideX, sideY);

               sideY += sideColumn[i].GetHeight() + Spacing;
            }


         } else {
            float totalWidth = mainWidth + Spacing + buttons.GetMenuButton().GetWidth();
            float totalHeight = mainHeight;

            this.SetSize(new System.Drawing.SizeF(totalWidth, totalHeight));

            float y = 0;

            for (int i = 0; i < mainColumn.Length; i++) {
               mainColumn[i].SetOffset(0, y);

               y += mainColumn[i].GetHeight() + Spacing;
            }
            buttons.GetMenuButton().SetOffset(new System.Drawing.PointF(mainWidth + Spacing, mainColumn[mainColumn.Length - 1].GetOffset().Y));
         }

         System.Drawing.PointF captionOffset = buttons.GetHintsButton().GetOffset();
         captionOffset.X += Spacing * 4f;
         captionOffset.Y += Spacing * 3f;

         buttons.GetHintsButton().Resize(mainWidth - Spacing * 8f, buttons.GetHintsButton().GetHeight());
         buttons.GetHintsButton().SetOffset(captionOffset);
      }

      private void ToggleExpanded() {
         this.SetExpanded(!this.IsExpanded());
      }

      public void Invalidate() {
         layoutDirty = true;
      }

      public void Draw(EditMode mode, Rhino.Display.DrawEventArgs args) {
         if (layoutDirty) {
            this.Layout(mode);
            layoutDirty = false;
         }

         float scale = args.Display.DpiScale * this.Scale;

         System.Drawing.PointF origin;

         if (Preferences.Get(Preference.PinPanelTopLeft)) {
            origin = new System.Drawing.PointF(args.Viewport.Bounds.Left + EdgeMargin,
               args.Viewport.Bounds.Top + TopMargin * args.Display.DpiScale);
         } else if (Preferences.Get(Preference.PinPanelTopRight)) {
            origin = new System.Drawing.PointF(args.Viewport.Bounds.Right - this.GetSize().Width * scale - EdgeMargin,
                  args.Viewport.Bounds.Top + TopMargin * args.Display.DpiScale);
         } else {
            System.Drawing.PointF anchor = mode.GetAnchor().GetLabelAnchor(args.Viewport);

            System.Drawing.SizeF scaledSize = new System.Drawing.SizeF(this.GetSize().Width * scale, this.GetSize().Height * scale);

            float x = System.Math.Min(System.Math.Max(args.Viewport.Bounds.Left + EdgeMargin, anchor.X - scaledSize.Width / 2f),
               args.Viewport.Bounds.Right - scaledSize.Width - EdgeMargin);

            float y = System.Math.Min(System.Math.Max(args.Viewport.Bounds.Top + TopMargin * args.Display.DpiScale, anchor.Y - Spacing * 10f - scaledSize.Height),
               args.Viewport.Bounds.Bottom - scaledSize.Height - BottomMargin);

            origin = new System.Drawing.PointF(x, y);
         }

         EnumerableExtensions.ForEach(buttons.GetButtons().Where(w => w.IsVisible()), w => {
            w.Arrange(origin, scale);
            w.Draw(args.Display, scale);
         });

         if (ProductInfo.UpdateAvailable) {
            buttons.GetMenuButton().DrawBadge(args.Display, scale);
            buttons.GetHelpButton().DrawBadge(args.Display, scale);
         }

         if (Notice.IsPending()) {
            buttons.GetNoticeButton().DrawBadge(args.Display, scale);
         }
      }
   }
}
