using System;
using System.Collections.Generic;
using System.Drawing;
using AlnoNor.Commands.EditorCommands;
using Rhino.Display;
using Rhino.UI;
using Properties = AlnoNor.Properties;
using Resources = AlnoNor.Resources;

namespace 뵊
{
    class 봪
    {
        public delegate void PanelCloser(out bool closed);

        public ArrowWidget 뵊()
        {
            return _menuButton;
        }
        public 봅 봕()
        {
            return _hintsButton;
        }
        public 봅 봚()
        {
            return _saveButton;
        }
        public 봅 뵆()
        {
            return _lockHideOutsideButton;
        }
        public 봅 cz()
        {
            return _originButton;
        }
        public 봅 뵈()
        {
            return _resetButton;
        }
        public 봅 볽()
        {
            return _removeButton;
        }
        public 봅 본()
        {
            return _renameButton;
        }
        public 봅 봴()
        {
            return _cancelButton;
        }
        public 봅 볺()
        {
            return _addButton;
        }
        public 봅 뵔()
        {
            return _cPlaneButton;
        }
        public 봅 뵜()
        {
            return _resizeButton;
        }
        public 봅 뵣()
        {
            return _settingsButton;
        }
        public 봅 볨()
        {
            return _saveHintButton;
        }
        public 봅 볪()
        {
            return _noticeButton;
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
        public void 뵊(Action onOptionalClicked)
        {
            _onOptionalClicked = onOptionalClicked;
        }

        public IEnumerable<본> 봽()
        {
            yield return 봕();
            yield return 봚();
            yield return cz();
            yield return 뵔();
            yield return 본();
            yield return 뵣();
            yield return 봴();
            yield return 볺();
            yield return 볽();
            yield return 뵈();
            yield return 뵊();
            yield return 뵆();
            yield return 뵜();
            yield return 볨();
            yield return 볪();
        }

        public 뵈 봗()
        {
            return _drawer;
        }

        private static readonly float ButtonWidth = 11f;

        private readonly ArrowWidget _menuButton;
        private readonly 봅 _hintsButton;
        private readonly 봅 _saveButton;
        private readonly 봅 _cancelButton;
        private readonly 봅 _addButton;
        private readonly 봅 _removeButton;
        private readonly 봅 _renameButton;
        private readonly 봅 _settingsButton;
        private readonly 봅 _cPlaneButton;
        private readonly 봅 _originButton;
        private readonly 봅 _resetButton;
        private readonly 봅 _lockHideOutsideButton;
        private readonly 봅 _saveHintButton;
        private readonly 봅 _resizeButton;
        private readonly 봅 _noticeButton;
        private Action<RhinoView> _onResizeClicked;
        private PanelCloser _panelCloser;
        private Action _onOptionalClicked;
        private readonly 뵈 _drawer;
        private readonly 봚 _dc;
        private 본 _pressedButton;
        
        public 봪(봚 dc)
        {
            _menuButton = new ArrowWidget(20f, 1.5f);
            _hintsButton = new 봅(global::뵊.볺.Hints, ButtonWidth * 0.9f, 1, true, -2f, true);
            _saveButton = new 봅(global::뵊.볺.Save, ButtonWidth, 2, false, 0f, false);
            _cancelButton = new 봅(global::뵊.볺.Cancel, ButtonWidth, 3, false, 0f, false);
            _addButton = new 봅(global::뵊.볺.Add, ButtonWidth, 4, false, 0f, false);
            _removeButton = new 봅(global::뵊.볺.Remove, ButtonWidth, 5, false, 0f, false);
            _renameButton = new 봅(global::뵊.볺.Rename, ButtonWidth, 6, false, 0f, false);
            var settingsButton = new 봅(global::뵊.볺.Settings, ButtonWidth, 7, false, 0f, false);
            settingsButton.SetPlacement(global::뵊.봴.뵆);
            _settingsButton = settingsButton;
            _cPlaneButton = new 봅(global::뵊.볺.CPlane, ButtonWidth, 8, false, 0f, false);
            _originButton = new 봅(global::뵊.볺.Origin, ButtonWidth, 9, false, 0f, false);
            _resetButton = new 봅(global::뵊.볺.Reset, ButtonWidth, 10, false, 0f, false);
            _lockHideOutsideButton = new 봅(global::뵊.볺.LockHideOutside, ButtonWidth, 11, false, 0f, false);
            _saveHintButton = new 봅(global::뵊.볺.Hints, ButtonWidth, 12, false, 0f, false);
            var resizeButton = new 봅(global::뵊.볺.Resize, ButtonWidth, 13, false, 0f, false);
            resizeButton.SetPlacement(global::뵊.봴.뵆);
            _resizeButton = resizeButton;
            var noticeButton = new 봅(global::뵊.볺.Notice, ButtonWidth, -1, true, 0f, false);
            noticeButton.SetShown(false);
            _noticeButton = noticeButton;
            _dc = dc;
            _drawer = new 뵈(this);
        }

        /// <summary>
        /// Hides the text boxes, collapses the overlay and closes an open panel.
        /// </summary>
        public void Reset()
        {
            봗().뵆();
            봗().SetExpanded(false);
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
            foreach (var button in 봽())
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
            foreach (var button in 봽())
                button.SetPressed(false);
        }

        /**
         * Decides what to do when a button is pressed.
         */
        private void ButtonClick(볺 id, RhinoView view)
        {
            뵡.뵊(id);
            봗().뵆();
            switch (id)
            {
                case global::뵊.볺.Cancel:
                    _dc.RunCommand(view.Document, BlockCancelCommand.Instance);
                    break;
                case global::뵊.볺.Add:
                    _dc.RunCommand(view.Document, BlockAddCommand.Instance);
                    break;
                case global::뵊.볺.Save:
                    _dc.RunCommand(view.Document, BlockSaveCommand.Instance);
                    break;
                case global::뵊.볺.Remove:
                    _dc.RunCommand(view.Document, BlockRemoveCommand.Instance);
                    break;
                case global::뵊.볺.Rename:
                    _dc.RunCommand(view.Document, BlockChangeNameCommand.Instance);
                    break;
                case global::뵊.볺.Hints:
                    ShowHints();
                    break;
                case global::뵊.볺.LockHideOutside:
                    _dc.RunCommand(view.Document, BlockLockHideOutsideCommand.Instance);
                    break;
                case global::뵊.볺.Reset:
                    _dc.RunCommand(view.Document, BlockUniqueCommand.Instance);
                    break;
                case global::뵊.볺.CPlane:
                    _dc.RunCommand(view.Document, AlignCPlaneWithBlockCommand.Instance);
                    break;
                case global::뵊.볺.Origin:
                    _dc.RunCommand(view.Document, BlockChangeOriginCommand.Instance);
                    break;
                case global::뵊.볺.Resize:
                    GetOnResizeClicked()?.Invoke(view);
                    break;
                case global::뵊.볺.Settings:
                    _dc.RunCommand(view.Document, BriroNoSettingsCommand.Instance);
                    break;
                case global::뵊.볺.볽:
                    GetOnOptionalClicked()?.Invoke();
                    break;
                case global::뵊.볺.Notice:
                    global::뵊.봗.Show();
                    break;
            }
            _dc.뵈();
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
