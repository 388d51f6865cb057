using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
namespace 뵊
{
	internal class 뵉
	{
		public HashSet<Guid> 뵊()
		{
			return _markedIds;
		}

		public HashSet<Guid> TaggedIds()
		{
			return _taggedIds;
		}

		public HashSet<Guid> 봚()
		{
			return _editableIds;
		}

		public HashSet<Guid> 뵆()
		{
			return _hiddenIds;
		}

		public HashSet<Guid> 봪()
		{
			return _lockedIds;
		}

		public HashSet<Guid> 뵈()
		{
			return _pinnedIds;
		}

		public HashSet<Guid> 볽()
		{
			return _originalIds;
		}

		public HashSet<Guid> GroupIds()
		{
			return _groupIds;
		}

		public HashSet<Guid> NestedIds()
		{
			return _nestedIds;
		}

		public Dictionary<Guid, 뵑> 볺()
		{
			return _instanceActions;
		}
		private readonly 뵝 _session;
		private readonly HashSet<Guid> _markedIds = new HashSet<Guid>();
		private readonly HashSet<Guid> _taggedIds = new HashSet<Guid>();
		private readonly HashSet<Guid> _editableIds = new HashSet<Guid>();
		private readonly HashSet<Guid> _hiddenIds = new HashSet<Guid>();
		private readonly HashSet<Guid> _lockedIds = new HashSet<Guid>();
		private readonly HashSet<Guid> _pinnedIds = new HashSet<Guid>();
		private readonly HashSet<Guid> _originalIds = new HashSet<Guid>();
		private readonly HashSet<Guid> _groupIds = new HashSet<Guid>();
		private readonly HashSet<Guid> _nestedIds = new HashSet<Guid>();
		private readonly Dictionary<Guid, 뵑> _instanceActions = new Dictionary<Guid, 뵑>();

		public 뵉(뵝 session)
		{
			_session = session;
		}

		public void 뵊(int instanceIndex, IEnumerable<Guid> blockObjectIds, bool restoring = false)
		{
			foreach (RhinoObject rhinoObject in SpaceObjects())
			{
				봫 check;
				볳 state;
				볲 data;
				if (blockObjectIds.Contains(rhinoObject.Id))
				{
					볳 newState = (볳)((_session.볨() == 봒.봕) ? 64 : 16384);
					this.봕(rhinoObject, newState, false, !restoring);
				}
				else
				{
					check = _session.뵊().뵊(rhinoObject, out state, out data);
					switch (check)
					{
					case 봫.뵆:
						_session.뵊().봕(rhinoObject);
						this.RegisterInstance(rhinoObject);
						break;
					case 봫.뵈:
						if (!restoring)
						{
							_session.뵊().봕(rhinoObject);
							this.RegisterInstance(rhinoObject);
							continue;
						}
						break;
					case 봫.봚:
						RhinoApp.WriteLine(string.Format(a.bl.볽볱(), _session.볪(), instanceIndex, rhinoObject.Id));
						this.RegisterInstance(rhinoObject);
						continue;
					case 봫.뵊:
						this.RegisterInstance(rhinoObject);
						continue;
					case 봫.봪:
						this.RegisterInstance(rhinoObject);
						if (!data.뵆().HasFlag(볳.봴))
						{
							continue;
						}
						this.봕(rhinoObject, 볳.뵈, !restoring, !restoring);
						continue;
					case 봫.볽:
						break;
					default:
						RhinoApp.WriteLine(string.Format(a.bl.볽봏(), new object[] { _session.볪(), AlnoNor.CustomAttributeHelper.GetCustomAttributeText<봫>(check), instanceIndex, rhinoObject.Id }));
						continue;
					}
					if (state == 0)
					{
						if (data.봕().Length <= _session.봉() + 1)
						{
							RhinoApp.WriteLine(string.Format(a.bl.볽볹(), new object[] { _session.볪(), state, instanceIndex, rhinoObject.Id }));
						}
					}
					else
					{
						this.봕(rhinoObject, state, false, false);
					}
				}
			}
		}

		public void 뵊(RhinoObject obj, 볳 removedState, bool updateHistory, bool clearEditable)
		{
			if (obj == null || obj.Attributes.Space != _session.볧())
			{
				return;
			}
			Guid id = obj.Id;
			_session.뵊().봕(obj, removedState);
			if (removedState.HasFlag(볳.뵈))
			{
				뵆().Remove(id);
				if (updateHistory)
				{
					_session.뵀().봚(id);
				}
			}
			if (removedState.HasFlag(볳.볽))
			{
				봪().Remove(id);
				if (updateHistory)
				{
					_session.뵀().봚(id);
				}
			}
			if (removedState.HasFlag(볳.본))
			{
				볽().Remove(id);
			}
			if (removedState.HasFlag(볳.봁))
			{
				GroupIds().Remove(id);
			}
			if (removedState.HasFlag(볳.봴))
			{
				NestedIds().Remove(id);
			}
			if (removedState.HasFlag(볳.볺))
			{
				뵈().Remove(id);
			}
			if (removedState.HasFlag(볳.뵔))
			{
				뵊().Remove(id);
			}
			if (removedState.HasFlag(볳.볪))
			{
				TaggedIds().Remove(id);
			}
			if (removedState.HasFlag(볳.봪))
			{
				볺().Remove(id);
			}
			if (clearEditable)
			{
				봚().Remove(id);
			}
		}

		public void 뵊(RhinoObject obj)
		{
			if (obj == null || obj.Attributes.Space != _session.볧())
			{
				return;
			}
			Guid id = obj.Id;
			_session.뵊().봕(obj);
			NestedIds().Remove(id);
			볽().Remove(id);
			GroupIds().Remove(id);
			TaggedIds().Remove(id);
			봚().Remove(id);
			봪().Remove(id);
			뵆().Remove(id);
			뵊().Remove(id);
			뵈().Remove(id);
		}

		public void 봕(RhinoObject obj, 볳 state, bool updateHistory = true, bool apply = true)
		{
			if (obj == null || obj.Attributes.Space != _session.볧())
			{
				return;
			}
			Guid id = obj.Id;
			bool editable = true;
			if (state.HasFlag(볳.본))
			{
				editable = false;
				state |= 볳.뵈;
				볽().Add(id);
			}
			if (state.HasFlag(볳.뵈))
			{
				editable = false;
				뵆().Add(id);
				if (updateHistory)
				{
					_session.뵀().봕(id);
				}
			}
			else if (state.HasFlag(볳.볽))
			{
				editable = false;
				봪().Add(id);
				if (updateHistory)
				{
					_session.뵀().뵆(id);
				}
			}
			if (state.HasFlag(볳.뵔))
			{
				editable = false;
				뵊().Add(id);
			}
			if (state.HasFlag(볳.봪))
			{
				editable = false;
				this.SetInstanceAction(obj, state);
			}
			if (state.HasFlag(볳.봁))
			{
				GroupIds().Add(id);
			}
			if (state.HasFlag(볳.봴))
			{
				editable = false;
				NestedIds().Add(id);
			}
			if (state.HasFlag(볳.볺))
			{
				뵈().Add(id);
			}
			if (state.HasFlag(볳.볪))
			{
				TaggedIds().Add(id);
			}
			if (editable)
			{
				봚().Add(id);
			}
			if (apply)
			{
				_session.뵊().뵊(obj, state);
			}
		}

		private void RegisterInstance(RhinoObject obj)
		{
			뵑 action = _session.뵀().봕(obj);
			볺()[obj.Id] = action;
			switch (action)
			{
			case 뵑.봕:
				_session.뵊().뵊(obj, 볳.봪 | 볳.뵜);
				return;
			case 뵑.뵊:
				_session.뵊().뵊(obj, 볳.봪 | 볳.볨);
				return;
			case 뵑.봚:
				_session.뵊().뵊(obj, 볳.봪 | 볳.뵣);
				return;
			default:
				return;
			}
		}

		private void SetInstanceAction(RhinoObject instanceObject, 볳 newState)
		{
			if (newState.HasFlag(볳.뵜))
			{
				볺()[instanceObject.Id] = 뵑.봕;
				return;
			}
			if (newState.HasFlag(볳.뵣))
			{
				볺()[instanceObject.Id] = 뵑.봚;
				return;
			}
			if (newState.HasFlag(볳.볨))
			{
				볺()[instanceObject.Id] = 뵑.뵊;
			}
		}

		public void 뵔()
		{
			_session.뵀().뵊(NestedIds());
		}

		public void 뵜()
		{
			_session.뵊().뵊(SpaceObjects());
		}

		public virtual void 뵊(Guid id)
		{
			if (뵆().Contains(id) || 봪().Contains(id) || 볺().ContainsKey(id))
			{
				return;
			}
			봚().Add(id);
		}

		public RhinoObject[] 뵣()
		{
			return (from guid in 봚().Where(new Func<Guid, bool>(this.IsNotExcluded))
				select this.FindObject(guid) into e
				where e != null && !e.IsInstanceDefinitionGeometry
				select e).ToArray<RhinoObject>();
		}

		public IEnumerable<RhinoObject> SpaceObjects()
		{
			return _session.봁().Objects.GetObjectList(new ObjectEnumeratorSettings
			{
				IncludeGrips = false,
				HiddenObjects = true,
				IncludeLights = true,
				LockedObjects = true,
				DeletedObjects = false,
				ReferenceObjects = true
			}).Where(new Func<RhinoObject, bool>(this.IsInActiveSpace));
		}

		private bool IsNotExcluded(Guid id)
		{
			return !this.뵆().Contains(id) && !this.봪().Contains(id);
		}

		private RhinoObject FindObject(Guid objectId)
		{
			return _session.봁().Objects.FindId(objectId);
		}

		private bool IsInActiveSpace(RhinoObject obj)
		{
			return obj.Attributes.Space == _session.볧();
		}
	}
}
