using System;
using Rhino;
using Rhino.Commands;
namespace AlnoNor
{
	internal class InstanceModeSwitch
	{
		public OutsideMode CurrentMode()
		{
			return _mode;
		}

		private readonly EditKind _kind;
		private readonly EditSession _session;
		private OutsideMode _mode;
		private OutsideMode _previousMode = OutsideMode.SameBlocksOnly;

		public InstanceModeSwitch(EditSession session)
		{
			_session = session;
			_kind = session.GetKind();
			if (Preferences.Get(Preference.OutsideModeUnlocked))
			{
				bool fullMode;
				if (this.CanUseFullMode() && Preferences.Get(Preference.OutsideModeShown))
				{
					fullMode = true;
				}
				else
				{
					fullMode = false;
				}
				_mode = (fullMode ? OutsideMode.Shown : OutsideMode.Hidden);
				return;
			}
			_mode = OutsideMode.Locked;
		}

		private bool CanUseFullMode()
		{
			return _kind == EditKind.Block && Preferences.Get(Preference.AllowFullDisplayMode);
		}

		public void CycleMode()
		{
			OutsideMode previous = _mode;
			_mode = this.NextMode();
			this.SaveSettings();
			InstanceEditDC.Instance().GetOverlay().GetPanel().Invalidate();
			_session.GetOutsideObjectsDisplay().ApplyOutsideMode(true);
			using (new UndoRecords.Record(Strings.ChangeDisplayModeUndoPrefix() + _session.GetDisplayName() + Strings.ClosingParenthesis(), _session.GetDocument()))
			{
				_session.GetDocument().AddCustomUndoEvent(Strings.ChangeDisplayModeUndoPrefix() + _session.GetDisplayName() + Strings.ClosingParenthesis(), new EventHandler<CustomUndoEventArgs>(this.OnUndo), previous);
			}
		}

		private void OnUndo(object sender, CustomUndoEventArgs e)
		{
			if (e.Tag is OutsideMode mode)
			{
				_mode = mode;
				this.SaveSettings();
				_session.GetOutsideObjectsDisplay().ApplyOutsideMode(true);
				InstanceEditDC.Instance().GetOverlay().GetPanel().Invalidate();
				_session.GetDocument().ClearRedoRecords();
			}
		}

		public OutsideMode NextMode()
		{
			switch (_mode)
			{
			case OutsideMode.Locked:
				return OutsideMode.Hidden;
			case OutsideMode.Hidden:
				if (!this.CanUseFullMode())
				{
					return OutsideMode.Locked;
				}
				return OutsideMode.Shown;
			case OutsideMode.Shown:
				return OutsideMode.Locked;
			case OutsideMode.SameBlocksOnly:
			case OutsideMode.SameBlocksHidden:
				return _previousMode;
			default:
				return OutsideMode.Locked;
			}
		}

		private void SaveSettings()
		{
			Preferences.Set(Preference.OutsideModeUnlocked, (_mode != OutsideMode.Locked) ? true : false, true);
			Preferences.Set(Preference.OutsideModeShown, (_mode == OutsideMode.Shown) ? true : false, true);
		}

		public bool ToggleOtherInstances()
		{
			Editing.BlockEditSession blockSession = _session as Editing.BlockEditSession;
			if (blockSession == null)
			{
				return false;
			}
			if (_session.GetDocument().InstanceDefinitions[blockSession.GetEditedBlock().GetDefinitionIndex()].GetReferences(0).Length < 2)
			{
				return false;
			}
			switch (_mode)
			{
			case OutsideMode.SameBlocksOnly:
				_mode = OutsideMode.SameBlocksHidden;
				break;
			case OutsideMode.SameBlocksHidden:
				_mode = OutsideMode.SameBlocksOnly;
				break;
			case OutsideMode.Locked:
			case OutsideMode.Shown:
				_previousMode = _mode;
				_mode = OutsideMode.SameBlocksHidden;
				break;
			case OutsideMode.Hidden:
				_previousMode = _mode;
				_mode = OutsideMode.SameBlocksOnly;
				break;
			default:
				return false;
			}
			InstanceEditDC.Instance().GetOverlay().GetPanel().Invalidate();
			_session.GetOutsideObjectsDisplay().ApplyOutsideMode(true);
			return true;
		}

		public bool SetFullMode()
		{
			if (_kind != EditKind.Block)
			{
				return false;
			}
			_mode = OutsideMode.Shown;
			this.SaveSettings();
			InstanceEditDC.Instance().GetOverlay().GetPanel().Invalidate();
			_session.GetOutsideObjectsDisplay().ApplyOutsideMode(true);
			return true;
		}
	}
}
