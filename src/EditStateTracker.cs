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

		public HashSet<Guid> TemporaryIds()
		{
			return _temporaryIds;
		}

		public Dictionary<Guid, ObjectVisibility> OutsideObjects()
		{
			return _outsideObjects;
		}
		private readonly EditSession _session;
		private readonly HashSet<Guid> _markedIds = new HashSet<Guid>();
		private readonly HashSet<Guid> _taggedIds = new HashSet<Guid>();
		private readonly HashSet<Guid> _editableIds = new HashSet<Guid>();
		private readonly HashSet<Guid> _hiddenIds = new HashSet<Guid>();
		private readonly HashSet<Guid> _lockedIds = new HashSet<Guid>();
		private readonly HashSet<Guid> _pinnedIds = new HashSet<Guid>();
		private readonly HashSet<Guid> _originalIds = new HashSet<Guid>();
		private readonly HashSet<Guid> _groupIds = new HashSet<Guid>();
		private readonly HashSet<Guid> _temporaryIds = new HashSet<Guid>();
		private readonly Dictionary<Guid, ObjectVisibility> _outsideObjects = new Dictionary<Guid, ObjectVisibility>();

		public EditStateTracker(EditSession session)
		{
			_session = session;
		}

		public void Initialize(int depth, IEnumerable<Guid> sourceIds, bool restoring = false)
		{
			foreach (RhinoObject rhinoObject in SpaceObjects())
			{
				EditRecordStatus check;
				EditFlags state;
				EditRecord data;
				if (sourceIds.Contains(rhinoObject.Id))
				{
					EditFlags newState = (_session.GetKind() == EditKind.Block) ? EditFlags.EditedInstance : EditFlags.GroupMember;
					this.AddState(rhinoObject, newState, false, !restoring);
				}
				else
				{
					check = _session.GetObjectOperations().Classify(rhinoObject, out state, out data);
					switch (check)
					{
					case EditRecordStatus.OtherObject:
						_session.GetObjectOperations().RemoveEntries(rhinoObject);
						this.RegisterOutsideObject(rhinoObject);
						break;
					case EditRecordStatus.OtherSession:
						if (!restoring)
						{
							_session.GetObjectOperations().RemoveEntries(rhinoObject);
							this.RegisterOutsideObject(rhinoObject);
							continue;
						}
						break;
					case EditRecordStatus.Invalid:
						RhinoApp.WriteLine(string.Format(Strings.OtherLevelEditDataFormat(), _session.GetDisplayName(), depth, rhinoObject.Id));
						this.RegisterOutsideObject(rhinoObject);
						continue;
					case EditRecordStatus.NoRecord:
						this.RegisterOutsideObject(rhinoObject);
						continue;
					case EditRecordStatus.NoEntryAtDepth:
						this.RegisterOutsideObject(rhinoObject);
						if (!data.GetLastMask().HasFlag(EditFlags.Temporary))
						{
							continue;
						}
						this.AddState(rhinoObject, EditFlags.Hidden, !restoring, !restoring);
						continue;
					case EditRecordStatus.Valid:
						break;
					default:
						RhinoApp.WriteLine(string.Format(Strings.UnexpectedObjectStateFormat(), new object[] { _session.GetDisplayName(), CustomAttributeHelper.GetCustomAttributeText(check), depth, rhinoObject.Id }));
						continue;
					}
					if (state == EditFlags.None)
					{
						if (data.GetEntries().Length <= _session.GetDepth() + 1)
						{
							RhinoApp.WriteLine(string.Format(Strings.MissingEditStateFormat(), new object[] { _session.GetDisplayName(), state, depth, rhinoObject.Id }));
						}
					}
					else
					{
						this.AddState(rhinoObject, state, false, false);
					}
				}
			}
		}

		public void RemoveState(RhinoObject obj, EditFlags removedState, bool updateVisibility, bool clearEditable)
		{
			if (obj == null || obj.Attributes.Space != _session.GetSpace())
			{
				return;
			}
			Guid id = obj.Id;
			_session.GetObjectOperations().RemoveMask(obj, removedState);
			if (removedState.HasFlag(EditFlags.Hidden))
			{
				HiddenIds().Remove(id);
				if (updateVisibility)
				{
					_session.GetObjectModeController().Show(id);
				}
			}
			if (removedState.HasFlag(EditFlags.Locked))
			{
				LockedIds().Remove(id);
				if (updateVisibility)
				{
					_session.GetObjectModeController().Show(id);
				}
			}
			if (removedState.HasFlag(EditFlags.EditedInstance))
			{
				OriginalIds().Remove(id);
			}
			if (removedState.HasFlag(EditFlags.GroupMember))
			{
				GroupIds().Remove(id);
			}
			if (removedState.HasFlag(EditFlags.Temporary))
			{
				TemporaryIds().Remove(id);
			}
			if (removedState.HasFlag(EditFlags.Removed))
			{
				PinnedIds().Remove(id);
			}
			if (removedState.HasFlag(EditFlags.MovedOriginal))
			{
				MarkedIds().Remove(id);
			}
			if (removedState.HasFlag(EditFlags.Added))
			{
				TaggedIds().Remove(id);
			}
			if (removedState.HasFlag(EditFlags.Outside))
			{
				OutsideObjects().Remove(id);
			}
			if (clearEditable)
			{
				EditableIds().Remove(id);
			}
		}

		public void ClearStates(RhinoObject obj)
		{
			if (obj == null || obj.Attributes.Space != _session.GetSpace())
			{
				return;
			}
			Guid id = obj.Id;
			_session.GetObjectOperations().RemoveEntries(obj);
			TemporaryIds().Remove(id);
			OriginalIds().Remove(id);
			GroupIds().Remove(id);
			TaggedIds().Remove(id);
			EditableIds().Remove(id);
			LockedIds().Remove(id);
			HiddenIds().Remove(id);
			MarkedIds().Remove(id);
			PinnedIds().Remove(id);
		}

		public void AddState(RhinoObject obj, EditFlags state, bool updateVisibility = true, bool writeRecord = true)
		{
			if (obj == null || obj.Attributes.Space != _session.GetSpace())
			{
				return;
			}
			Guid id = obj.Id;
			bool editable = true;
			if (state.HasFlag(EditFlags.EditedInstance))
			{
				editable = false;
				state |= EditFlags.Hidden;
				OriginalIds().Add(id);
			}
			if (state.HasFlag(EditFlags.Hidden))
			{
				editable = false;
				HiddenIds().Add(id);
				if (updateVisibility)
				{
					_session.GetObjectModeController().Hide(id);
				}
			}
			else if (state.HasFlag(EditFlags.Locked))
			{
				editable = false;
				LockedIds().Add(id);
				if (updateVisibility)
				{
					_session.GetObjectModeController().Lock(id);
				}
			}
			if (state.HasFlag(EditFlags.MovedOriginal))
			{
				editable = false;
				MarkedIds().Add(id);
			}
			if (state.HasFlag(EditFlags.Outside))
			{
				editable = false;
				this.SetOutsideVisibility(obj, state);
			}
			if (state.HasFlag(EditFlags.GroupMember))
			{
				GroupIds().Add(id);
			}
			if (state.HasFlag(EditFlags.Temporary))
			{
				editable = false;
				TemporaryIds().Add(id);
			}
			if (state.HasFlag(EditFlags.Removed))
			{
				PinnedIds().Add(id);
			}
			if (state.HasFlag(EditFlags.Added))
			{
				TaggedIds().Add(id);
			}
			if (editable)
			{
				EditableIds().Add(id);
			}
			if (writeRecord)
			{
				_session.GetObjectOperations().AddMask(obj, state);
			}
		}

		private void RegisterOutsideObject(RhinoObject obj)
		{
			ObjectVisibility visibility = _session.GetObjectModeController().GetVisibility(obj);
			OutsideObjects()[obj.Id] = visibility;
			switch (visibility)
			{
			case ObjectVisibility.Normal:
				_session.GetObjectOperations().AddMask(obj, EditFlags.Outside | EditFlags.OutsideNormal);
				return;
			case ObjectVisibility.Locked:
				_session.GetObjectOperations().AddMask(obj, EditFlags.Outside | EditFlags.OutsideLocked);
				return;
			case ObjectVisibility.Hidden:
				_session.GetObjectOperations().AddMask(obj, EditFlags.Outside | EditFlags.OutsideHidden);
				return;
			default:
				return;
			}
		}

		private void SetOutsideVisibility(RhinoObject obj, EditFlags newState)
		{
			if (newState.HasFlag(EditFlags.OutsideNormal))
			{
				OutsideObjects()[obj.Id] = ObjectVisibility.Normal;
				return;
			}
			if (newState.HasFlag(EditFlags.OutsideHidden))
			{
				OutsideObjects()[obj.Id] = ObjectVisibility.Hidden;
				return;
			}
			if (newState.HasFlag(EditFlags.OutsideLocked))
			{
				OutsideObjects()[obj.Id] = ObjectVisibility.Locked;
			}
		}

		public void DeleteTemporaryObjects()
		{
			_session.GetObjectModeController().Delete(TemporaryIds());
		}

		public void RemoveAllEntries()
		{
			_session.GetObjectOperations().RemoveEntries(SpaceObjects());
		}

		public virtual void AddEditable(Guid id)
		{
			if (HiddenIds().Contains(id) || LockedIds().Contains(id) || OutsideObjects().ContainsKey(id))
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
			return _session.GetDocument().Objects.GetObjectList(new ObjectEnumeratorSettings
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
			return _session.GetDocument().Objects.FindId(objectId);
		}

		private bool IsInActiveSpace(RhinoObject obj)
		{
			return obj.Attributes.Space == _session.GetSpace();
		}
	}
}
