using System;
using Rhino;
using Rhino.Commands;
namespace 뵊
{
	internal class 뵁
	{
		public 봰 뵊()
		{
			return _mode;
		}

		private readonly 봒 _kind;
		private readonly 뵝 _session;
		private 봰 _mode;
		private 봰 _previousMode = 봰.뵆;

		public 뵁(뵝 session)
		{
			_session = session;
			_kind = session.볨();
			if (봉.뵊(봁.뵣))
			{
				bool fullMode;
				if (this.CanUseFullMode() && 봉.뵊(봁.볨))
				{
					fullMode = true;
				}
				else
				{
					fullMode = false;
				}
				_mode = (fullMode ? 봰.봚 : 봰.봕);
				return;
			}
			_mode = 봰.뵊;
		}

		private bool CanUseFullMode()
		{
			return _kind == 봒.봕 && 봉.뵊(봁.봎);
		}

		public void 봚()
		{
			봰 previous = _mode;
			_mode = this.NextMode();
			this.SaveSettings();
			global::뵊.봚.뵊().봕().봗().뵆();
			_session.봎().뵊(true);
			using (new 봺.ae(a.bl.볽볶() + _session.볪() + a.bl.뵆봆(), _session.봁()))
			{
				_session.봁().AddCustomUndoEvent(a.bl.볽볶() + _session.볪() + a.bl.뵆봆(), new EventHandler<CustomUndoEventArgs>(this.OnUndo), previous);
			}
		}

		private void OnUndo(object sender, CustomUndoEventArgs e)
		{
			object tag = e.Tag;
			if (tag is 봰)
			{
				_mode = (봰)tag;
				this.SaveSettings();
				_session.봎().뵊(true);
				global::뵊.봚.뵊().봕().봗().뵆();
				_session.봁().ClearRedoRecords();
			}
		}

		public 봰 NextMode()
		{
			switch (_mode)
			{
			case 봰.뵊:
				return 봰.봕;
			case 봰.봕:
				if (!this.CanUseFullMode())
				{
					return 봰.뵊;
				}
				return 봰.봚;
			case 봰.봚:
				return 봰.뵊;
			case 봰.뵆:
			case 봰.봪:
				return _previousMode;
			default:
				return 봰.뵊;
			}
		}

		private void SaveSettings()
		{
			봉.뵊(봁.뵣, (_mode != 봰.뵊) ? true : false, true);
			봉.뵊(봁.볨, (_mode == 봰.봚) ? true : false, true);
		}

		public bool 뵈()
		{
			global::봕.ai instanceBlock = _session as global::봕.ai;
			if (instanceBlock == null)
			{
				return false;
			}
			if (_session.봁().InstanceDefinitions[instanceBlock.뵣().뵆()].GetReferences(0).Length < 2)
			{
				return false;
			}
			switch (_mode)
			{
			case 봰.뵆:
				_mode = 봰.봪;
				break;
			case 봰.봪:
				_mode = 봰.뵆;
				break;
			case 봰.뵊:
			case 봰.봚:
				_previousMode = _mode;
				_mode = 봰.봪;
				break;
			case 봰.봕:
				_previousMode = _mode;
				_mode = 봰.뵆;
				break;
			default:
				return false;
			}
			global::뵊.봚.뵊().봕().봗().뵆();
			_session.봎().뵊(true);
			return true;
		}

		public bool SetFullMode()
		{
			if (_kind != 봒.봕)
			{
				return false;
			}
			_mode = 봰.봚;
			this.SaveSettings();
			global::뵊.봚.뵊().봕().봗().뵆();
			_session.봎().뵊(true);
			return true;
		}
	}
}
