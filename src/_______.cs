using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
namespace AlnoNor
{
	internal class EditStateTracker
	{
		public HashSet<Guid> MarkedIds()
		{
			return _markedIds;
		}

		public HashSet<Guid> TaggedIds()
		{
			return _taggedIds;
		}

		public HashSet<Guid> EditableIds()
		{
			return _editableIds;
		}

		public HashSet<Guid> HiddenIds()
		{
			return _hiddenIds;
		}

		public HashSet<Guid> LockedIds()
		{
			return _lockedIds;
		}

		public HashSet<Guid> PinnedIds()
		{
			return _pinnedIds;
		}

		public HashSet<Guid> OriginalIds()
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

		public Dictionary<Guid, 뵑> InstanceActions()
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

		public EditStateTracker(뵝 session)
		{
			_session = session;
		}

		public void Initialize(int instanceIndex, IEnumerable<Guid> blockObjectIds, bool restoring = false)
		{
			foreach (RhinoObject rhinoObject in SpaceObjects())
			{
				봫 check;
				볳 state;
				볲 data;
				if (blockObjectIds.Contains(rhinoObject.Id))
				{
					볳 newState = (볳)((_session.볨() == 봒.봕) ? 64 : 16384);
					this.AddState(rhinoObject, newState, false, !restoring);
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
						this.AddState(rhinoObject, 볳.뵈, !restoring, !restoring);
						continue;
					case 봫.볽:
						break;
					default:
						RhinoApp.WriteLine(string.Format(a.bl.볽봏(), new object[] { _session.볪(), 뵊.봕<봫>(check), instanceIndex, rhinoObject.Id }));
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
						this.AddState(rhinoObject, state, false, false);
					}
				}
			}
		}

		public void RemoveState(RhinoObject obj, 볳 removedState, bool updateHistory, bool clearEditable)
		{
			if (obj == null || obj.Attributes.Space != _session.볧())
			{
				return;
			}
			Guid id = obj.Id;
			_session.뵊().봕(obj, removedState);
			if (removedState.HasFlag(볳.뵈))
			{
				HiddenIds().Remove(id);
				if (updateHistory)
				{
					_session.뵀().봚(id);
				}
			}
			if (removedState.HasFlag(볳.볽))
			{
				LockedIds().Remove(id);
				if (updateHistory)
				{
					_session.뵀().봚(id);
				}
			}
			if (removedState.HasFlag(볳.본))
			{
				OriginalIds().Remove(id);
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
				PinnedIds().Remove(id);
			}
			if (removedState.HasFlag(볳.뵔))
			{
				MarkedIds().Remove(id);
			}
			if (removedState.HasFlag(볳.볪))
			{
				TaggedIds().Remove(id);
			}
			if (removedState.HasFlag(볳.봪))
			{
				InstanceActions().Remove(id);
			}
			if (clearEditable)
			{
				EditableIds().Remove(id);
			}
		}

		public void ClearStates(RhinoObject obj)
		{
			if (obj == null || obj.Attributes.Space != _session.볧())
			{
				return;
			}
			Guid id = obj.Id;
			_session.뵊().봕(obj);
			NestedIds().Remove(id);
			OriginalIds().Remove(id);
			GroupIds().Remove(id);
			TaggedIds().Remove(id);
			EditableIds().Remove(id);
			LockedIds().Remove(id);
			HiddenIds().Remove(id);
			MarkedIds().Remove(id);
			PinnedIds().Remove(id);
		}

		public void AddState(RhinoObject obj, 볳 state, bool updateHistory = true, bool apply = true)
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
				OriginalIds().Add(id);
			}
			if (state.HasFlag(볳.뵈))
			{
				editable = false;
				HiddenIds().Add(id);
				if (updateHistory)
				{
					_session.뵀().봕(id);
				}
			}
			else if (state.HasFlag(볳.볽))
			{
				editable = false;
				LockedIds().Add(id);
				if (updateHistory)
				{
					_session.뵀().뵆(id);
				}
			}
			if (state.HasFlag(볳.뵔))
			{
				editable = false;
				MarkedIds().Add(id);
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
				PinnedIds().Add(id);
			}
			if (state.HasFlag(볳.볪))
			{
				TaggedIds().Add(id);
			}
			if (editable)
			{
				EditableIds().Add(id);
			}
			if (apply)
			{
				_session.뵊().뵊(obj, state);
			}
		}

		private void RegisterInstance(RhinoObject obj)
		{
			뵑 action = _session.뵀().봕(obj);
			InstanceActions()[obj.Id] = action;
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
				InstanceActions()[instanceObject.Id] = 뵑.봕;
				return;
			}
			if (newState.HasFlag(볳.뵣))
			{
				InstanceActions()[instanceObject.Id] = 뵑.봚;
				return;
			}
			if (newState.HasFlag(볳.볨))
			{
				InstanceActions()[instanceObject.Id] = 뵑.뵊;
			}
		}

		public void CommitNested()
		{
			_session.뵀().뵊(NestedIds());
		}

		public void StoreAll()
		{
			_session.뵊().뵊(SpaceObjects());
		}

		public virtual void AddEditable(Guid id)
		{
			if (HiddenIds().Contains(id) || LockedIds().Contains(id) || InstanceActions().ContainsKey(id))
			{
				return;
			}
			EditableIds().Add(id);
		}

		public RhinoObject[] EditableObjects()
		{
			return (from guid in EditableIds().Where(new Func<Guid, bool>(this.IsNotExcluded))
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
			return !this.HiddenIds().Contains(id) && !this.LockedIds().Contains(id);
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
