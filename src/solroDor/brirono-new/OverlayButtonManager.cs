using System;
using System.Collections.Generic;
using System.Drawing;
using AlnoNor.Commands.EditorCommands;
using Rhino.Display;
using Rhino.UI;

namespace AlnoNor
{
    class OverlayButtonManager
    {
        public delegate void PanelCloser(out bool closed);

        public OverlayMenuButton GetMenuButton()
        {
            return _menuButton;
        }
        public OverlayToolButton GetHintsButton()
        {
            return _hintsButton;
        }
        public OverlayToolButton GetSaveButton()
        {
            return _saveButton;
        }
        public OverlayToolButton GetCancelButton()
        {
            return _cancelButton;
        }
        public OverlayToolButton GetAddButton()
        {
            return _addButton;
        }
        public OverlayToolButton GetRemoveButton()
        {
            return _removeButton;
        }
        public OverlayToolButton GetRenameButton()
        {
            return _renameButton;
        }
        public OverlayToolButton GetSettingsButton()
        {
            return _settingsButton;
        }
        public OverlayToolButton GetCPlaneButton()
        {
            return _cPlaneButton;
        }
        public OverlayToolButton GetOriginButton()
        {
            return _originButton;
        }
        public OverlayToolButton GetResetButton()
        {
            return _resetButton;
        }
        public OverlayToolButton GetLockHideOutsideButton()
        {
            return _lockHideOutsideButton;
        }
        public OverlayToolButton GetConvertButton()
        {
            return _convertButton;
        }
        public OverlayToolButton GetResizeButton()
        {
            return _resizeButton;
        }
        public OverlayToolButton GetOptionalButton()
        {
            return _optionalButton;
        }
        public Action<RhinoView> GetOnResizeClicked()
        {
            return _onResizeClicked;
        }
        public void SetOnResizeClicked(Action<RhinoView> onResizeClicked)
        {
            _onResizeClicked = onResizeClicked;
        }
        public PanelCloser GetPanelCloser()
        {
            return _panelCloser;
        }
        public void SetPanelCloser(PanelCloser panelCloser)
        {
            _panelCloser = panelCloser;
        }
        public Action GetOnOptionalClicked()
        {
            return _onOptionalClicked;
        }
        public void SetOnOptionalClicked(Action onOptionalClicked)
        {
            _onOptionalClicked = onOptionalClicked;
        }

        public IEnumerable<OverlayButton> GetButtons()
        {
            yield return GetHintsButton();
            yield return GetSaveButton();
            yield return GetOriginButton();
            yield return GetCPlaneButton();
            yield return GetRenameButton();
            yield return GetSettingsButton();
            yield return GetCancelButton();
            yield return GetAddButton();
            yield return GetRemoveButton();
            yield return GetResetButton();
            yield return GetMenuButton();
            yield return GetLockHideOutsideButton();
            yield return GetResizeButton();
            yield return GetConvertButton();
            yield return GetOptionalButton();
        }

        public OverlayButtonDrawer GetOverlayButtonDrawer()
        {
            return _drawer;
        }

        private static readonly float ButtonWidth = 11f;

        private readonly OverlayMenuButton _menuButton;
        private readonly OverlayToolButton _hintsButton;
        private readonly OverlayToolButton _saveButton;
        private readonly OverlayToolButton _cancelButton;
        private readonly OverlayToolButton _addButton;
        private readonly OverlayToolButton _removeButton;
        private readonly OverlayToolButton _renameButton;
        private readonly OverlayToolButton _settingsButton;
        private readonly OverlayToolButton _cPlaneButton;
        private readonly OverlayToolButton _originButton;
        private readonly OverlayToolButton _resetButton;
        private readonly OverlayToolButton _lockHideOutsideButton;
        private readonly OverlayToolButton _convertButton;
        private readonly OverlayToolButton _resizeButton;
        private readonly OverlayToolButton _optionalButton;
        private Action<RhinoView> _onResizeClicked;
        private PanelCloser _panelCloser;
        private Action _onOptionalClicked;
        private readonly OverlayButtonDrawer _drawer;
        private readonly InstanceEditDC _dc;
        private OverlayButton _pressedButton;
        
        public OverlayButtonManager(InstanceEditDC dc)
        {
            _menuButton = new OverlayMenuButton(20f, 1.5f);
            _hintsButton = new OverlayToolButton(InstanceEditorButton.Hints, ButtonWidth * 0.9f, 1, true, -2f, true);
            _saveButton = new OverlayToolButton(InstanceEditorButton.Save, ButtonWidth, 2, false, 0f, false);
            _cancelButton = new OverlayToolButton(InstanceEditorButton.Cancel, ButtonWidth, 3, false, 0f, false);
            _addButton = new OverlayToolButton(InstanceEditorButton.Add, ButtonWidth, 4, false, 0f, false);
            _removeButton = new OverlayToolButton(InstanceEditorButton.Remove, ButtonWidth, 5, false, 0f, false);
            _renameButton = new OverlayToolButton(InstanceEditorButton.Rename, ButtonWidth, 6, false, 0f, false);
            _settingsButton = new OverlayToolButton(InstanceEditorButton.Settings, ButtonWidth, 7, false, 0f, false);
            _cPlaneButton = new OverlayToolButton(InstanceEditorButton.CPlane, ButtonWidth, 8, false, 0f, false);
            _originButton = new OverlayToolButton(InstanceEditorButton.Origin, ButtonWidth, 9, false, 0f, false);
            var resetButton = new OverlayToolButton(InstanceEditorButton.Reset, ButtonWidth, 10, false, 0f, false);
            resetButton.SetSpecialButtonVisibility(SpecialButton.Optional);
            _resetButton = resetButton;
            var lockHideOutsideButton = new OverlayToolButton(InstanceEditorButton.LockHideOutside, ButtonWidth, 11, false, 0f, false);
            lockHideOutsideButton.SetSpecialButtonVisibility(SpecialButton.Optional);
            _lockHideOutsideButton = lockHideOutsideButton;
            var convertButton = new OverlayToolButton(InstanceEditorButton.Convert, ButtonWidth, 12, false, 0f, false);
            convertButton.SetSpecialButtonVisibility(SpecialButton.Optional);
            _convertButton = convertButton;
            _resizeButton = new OverlayToolButton(InstanceEditorButton.Resize, ButtonWidth, 13, false, 0f, false);
            var optionalButton = new OverlayToolButton(InstanceEditorButton.Optional, ButtonWidth, -1, true, 0f, false);
            optionalButton.Enable(false);
            _optionalButton = optionalButton;
            _dc = dc;
            _drawer = new OverlayButtonDrawer(this);
        }

        /// <summary>
        /// Hides the text boxes, collapses the overlay and closes an open panel.
        /// </summary>
        public void Reset()
        {
            GetOverlayButtonDrawer().HideTextBoxes();
            GetOverlayButtonDrawer().SetVisible(false);
            GetPanelCloser()?.Invoke(out bool _);
        }

        /// <summary>
        /// Presses the button under the given point.
        /// </summary>
        /// <param name="location">point of event invoke</param>
        /// <returns>true if the click was taken by the overlay</returns>
        public bool Click(PointF location)
        {
            if (GetPanelCloser() != null)
            {
                GetPanelCloser().Invoke(out bool closed);
                if (closed)
                    return true;
            }
            foreach (var button in GetButtons())
            {
                if (button.IsHit(location))
                {
                    ReleaseAll();
                    button.SetPressed(true);
                    _pressedButton = button;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Releases the pressed button and runs its action if the mouse is still on it.
        /// </summary>
        /// <param name="location">point of event invoke</param>
        /// <param name="view">current view</param>
        public bool EndClick(PointF location, RhinoView view)
        {
            if (_pressedButton != null)
            {
                if (_pressedButton.IsHit(location))
                {
                    var id = _pressedButton.GetId();
                    ButtonClick(id, view);
                    _pressedButton.SetPressed(false);
                    _pressedButton = null;
                    return true;
                }
                _pressedButton.SetPressed(false);
                _pressedButton = null;
            }
            return false;
        }

        private void ReleaseAll()
        {
            foreach (var button in GetButtons())
                button.SetPressed(false);
        }

        /**
         * Decides what to do when a button is pressed.
         */
        private void ButtonClick(InstanceEditorButton id, RhinoView view)
        {
            InstanceEditCommandHistory.AddButtonClickToStack(id);
            GetOverlayButtonDrawer().HideTextBoxes();
            switch (id)
            {
                case InstanceEditorButton.Cancel:
                    _dc.RunCommand(view.Document, BlockCancelCommand.Instance);
                    break;
                case InstanceEditorButton.Add:
                    _dc.RunCommand(view.Document, BlockAddCommand.Instance);
                    break;
                case InstanceEditorButton.Save:
                    _dc.RunCommand(view.Document, BlockSaveCommand.Instance);
                    break;
                case InstanceEditorButton.Remove:
                    _dc.RunCommand(view.Document, BlockRemoveCommand.Instance);
                    break;
                case InstanceEditorButton.Rename:
                    _dc.RunCommand(view.Document, BlockChangeNameCommand.Instance);
                    break;
                case InstanceEditorButton.Hints:
                    ShowHints();
                    break;
                case InstanceEditorButton.LockHideOutside:
                    _dc.RunCommand(view.Document, BlockLockHideOutsideCommand.Instance);
                    break;
                case InstanceEditorButton.Reset:
                    _dc.RunCommand(view.Document, BlockUniqueCommand.Instance);
                    break;
                case InstanceEditorButton.CPlane:
                    _dc.RunCommand(view.Document, AlignCPlaneWithBlockCommand.Instance);
                    break;
                case InstanceEditorButton.Origin:
                    _dc.RunCommand(view.Document, BlockChangeOriginCommand.Instance);
                    break;
                case InstanceEditorButton.Resize:
                    GetOnResizeClicked()?.Invoke(view);
                    break;
                case InstanceEditorButton.Settings:
                    _dc.RunCommand(view.Document, BriroNoSettingsCommand.Instance);
                    break;
                case InstanceEditorButton.Optional:
                    GetOnOptionalClicked()?.Invoke();
                    break;
                case InstanceEditorButton.Convert:
                    InstanceEditorOverlayManager.ConvertableInstanceAddition();
                    break;
            }
            _dc.Redraw();
        }

        /**
         * Displays a dialog with editing hints and offers a link to a tutorial.
         */
        private static void ShowHints()
        {
            var defaultText = Resources.Resources.VideoTutorial;
            string title, msg;
            if (ProductInfo.IsTrial)
            {
                title = Properties.Resources.InstanceEditingHintsTrial;
                msg = string.Format(Properties.Resources.InstanceHintsDialogTrial, ProductInfo.GetVersion(), ProductInfo.TrialDaysLeft);
            }
            else
            {
                title = ProductInfo.IsLicensed ? Properties.Resources.InstanceEditingHintsLicensed : Properties.Resources.InstanceEditingHints;
                msg = string.Format(Properties.Resources.InstanceHintsDialog, ProductInfo.GetVersion());
            }
            if (Dialogs.ShowEditBox(title, msg, defaultText, true, out string _))
                System.Diagnostics.Process.Start(Resources.Resources.YoutubeInstanceLink);
        }
    }
}
