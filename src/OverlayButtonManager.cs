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

        public ArrowWidget GetMenuButton()
        {
            return _menuButton;
        }
        public LabelWidget GetHintsButton()
        {
            return _hintsButton;
        }
        public LabelWidget GetSaveButton()
        {
            return _saveButton;
        }
        public LabelWidget GetLockHideOutsideButton()
        {
            return _lockHideOutsideButton;
        }
        public LabelWidget GetOriginButton()
        {
            return _originButton;
        }
        public LabelWidget GetUniqueButton()
        {
            return _uniqueButton;
        }
        public LabelWidget GetRemoveButton()
        {
            return _removeButton;
        }
        public LabelWidget GetRenameButton()
        {
            return _renameButton;
        }
        public LabelWidget GetCancelButton()
        {
            return _cancelButton;
        }
        public LabelWidget GetAddButton()
        {
            return _addButton;
        }
        public LabelWidget GetCPlaneButton()
        {
            return _cPlaneButton;
        }
        public LabelWidget GetHelpButton()
        {
            return _helpButton;
        }
        public LabelWidget GetSettingsButton()
        {
            return _settingsButton;
        }
        public LabelWidget GetSaveHintButton()
        {
            return _saveHintButton;
        }
        public LabelWidget GetNoticeButton()
        {
            return _noticeButton;
        }
        public Action<RhinoView> GetOnHelpClicked()
        {
            return _onHelpClicked;
        }
        public void SetOnHelpClicked(Action<RhinoView> onHelpClicked)
        {
            _onHelpClicked = onHelpClicked;
        }
        public PanelCloser GetPanelCloser()
        {
            return _panelCloser;
        }
        public void SetPanelCloser(PanelCloser panelCloser)
        {
            _panelCloser = panelCloser;
        }
        public Action GetOnMenuClicked()
        {
            return _onMenuClicked;
        }
        public void SetOnMenuClicked(Action onMenuClicked)
        {
            _onMenuClicked = onMenuClicked;
        }

        public IEnumerable<Widget> GetButtons()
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
            yield return GetUniqueButton();
            yield return GetMenuButton();
            yield return GetLockHideOutsideButton();
            yield return GetHelpButton();
            yield return GetSaveHintButton();
            yield return GetNoticeButton();
        }

        public OverlayPanel GetPanel()
        {
            return _panel;
        }

        private static readonly float ButtonWidth = 11f;

        private readonly ArrowWidget _menuButton;
        private readonly LabelWidget _hintsButton;
        private readonly LabelWidget _saveButton;
        private readonly LabelWidget _cancelButton;
        private readonly LabelWidget _addButton;
        private readonly LabelWidget _removeButton;
        private readonly LabelWidget _renameButton;
        private readonly LabelWidget _settingsButton;
        private readonly LabelWidget _cPlaneButton;
        private readonly LabelWidget _originButton;
        private readonly LabelWidget _uniqueButton;
        private readonly LabelWidget _lockHideOutsideButton;
        private readonly LabelWidget _saveHintButton;
        private readonly LabelWidget _helpButton;
        private readonly LabelWidget _noticeButton;
        private Action<RhinoView> _onHelpClicked;
        private PanelCloser _panelCloser;
        private Action _onMenuClicked;
        private readonly OverlayPanel _panel;
        private readonly InstanceEditDC _dc;
        private Widget _pressedButton;
        
        public OverlayButtonManager(InstanceEditDC dc)
        {
            _menuButton = new ArrowWidget(20f, 1.5f);
            _hintsButton = new LabelWidget(UsageId.Hints, ButtonWidth * 0.9f, 1, true, -2f, true);
            _saveButton = new LabelWidget(UsageId.Save, ButtonWidth, 2, false, 0f, false);
            _cancelButton = new LabelWidget(UsageId.Cancel, ButtonWidth, 3, false, 0f, false);
            _addButton = new LabelWidget(UsageId.Add, ButtonWidth, 4, false, 0f, false);
            _removeButton = new LabelWidget(UsageId.Remove, ButtonWidth, 5, false, 0f, false);
            _renameButton = new LabelWidget(UsageId.Rename, ButtonWidth, 6, false, 0f, false);
            var settingsButton = new LabelWidget(UsageId.Settings, ButtonWidth, 7, false, 0f, false);
            settingsButton.SetPlacement(Placement.Side);
            _settingsButton = settingsButton;
            _cPlaneButton = new LabelWidget(UsageId.CPlane, ButtonWidth, 8, false, 0f, false);
            _originButton = new LabelWidget(UsageId.Origin, ButtonWidth, 9, false, 0f, false);
            _uniqueButton = new LabelWidget(UsageId.Unique, ButtonWidth, 10, false, 0f, false);
            _lockHideOutsideButton = new LabelWidget(UsageId.LockHideOutside, ButtonWidth, 11, false, 0f, false);
            _saveHintButton = new LabelWidget(UsageId.Hints, ButtonWidth, 12, false, 0f, false);
            var helpButton = new LabelWidget(UsageId.Help, ButtonWidth, 13, false, 0f, false);
            helpButton.SetPlacement(Placement.Side);
            _helpButton = helpButton;
            var noticeButton = new LabelWidget(UsageId.Notice, ButtonWidth, -1, true, 0f, false);
            noticeButton.SetShown(false);
            _noticeButton = noticeButton;
            _dc = dc;
            _panel = new OverlayPanel(this);
        }

        /// <summary>
        /// Hides the text boxes, collapses the overlay and closes an open panel.
        /// </summary>
        public void Reset()
        {
            GetPanel().Invalidate();
            GetPanel().SetExpanded(false);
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
        private void ButtonClick(UsageId id, RhinoView view)
        {
            UsageReporter.Record(id);
            GetPanel().Invalidate();
            switch (id)
            {
                case UsageId.Cancel:
                    _dc.RunCommand(view.Document, BlockCancelCommand.Instance);
                    break;
                case UsageId.Add:
                    _dc.RunCommand(view.Document, BlockAddCommand.Instance);
                    break;
                case UsageId.Save:
                    _dc.RunCommand(view.Document, BlockSaveCommand.Instance);
                    break;
                case UsageId.Remove:
                    _dc.RunCommand(view.Document, BlockRemoveCommand.Instance);
                    break;
                case UsageId.Rename:
                    _dc.RunCommand(view.Document, BlockChangeNameCommand.Instance);
                    break;
                case UsageId.Hints:
                    ShowHints();
                    break;
                case UsageId.LockHideOutside:
                    _dc.RunCommand(view.Document, BlockLockHideOutsideCommand.Instance);
                    break;
                case UsageId.Unique:
                    _dc.RunCommand(view.Document, BlockUniqueCommand.Instance);
                    break;
                case UsageId.CPlane:
                    _dc.RunCommand(view.Document, AlignCPlaneWithBlockCommand.Instance);
                    break;
                case UsageId.Origin:
                    _dc.RunCommand(view.Document, BlockChangeOriginCommand.Instance);
                    break;
                case UsageId.Help:
                    GetOnHelpClicked()?.Invoke(view);
                    break;
                case UsageId.Settings:
                    _dc.RunCommand(view.Document, BriroNoSettingsCommand.Instance);
                    break;
                case UsageId.Expand:
                    GetOnMenuClicked()?.Invoke();
                    break;
                case UsageId.Notice:
                    Notice.Show();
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
                title = ProductInfo.IsLicensed ? Properties.Resources.InstanceEditingHintsLicensed : Properties.Resources.InstanceEditingHintsUnlicensed;
                msg = string.Format(Properties.Resources.InstanceHintsDialog, ProductInfo.GetVersion());
            }
            if (Dialogs.ShowEditBox(title, msg, defaultText, true, out string _))
                System.Diagnostics.Process.Start(Resources.Resources.YoutubeInstanceLink);
        }
    }
}
