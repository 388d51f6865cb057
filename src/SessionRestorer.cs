using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.UI;
namespace AlnoNor
{
	internal class SessionRestorer
	{
		private readonly RhinoDoc _doc;

		public SessionRestorer(RhinoDoc currentDocument)
		{
			_doc = currentDocument;
		}

		public void Restore(int expectedCount)
		{
			BlockData[] array = this.CollectBlocks();
			if (array == null || array.Length == 0)
			{
				this.Report(Strings.NoInterruptedSessionFound());
				return;
			}
			if (expectedCount > 0 && expectedCount != array.Length)
			{
				this.Report(Strings.StoredSessionCountMismatch());
			}
			UndoRecords.EndPendingRecord(_doc, true);
			if (StateStack.HasAny())
			{
				this.Report(Strings.ClosingSessionsBeforeRestore());
				StateStack.Reset();
			}
			for (int i = 0; i < array.Length; i++)
			{
				BlockData blockData = array[i];
				EditSession session;
				if (blockData.Kind() == EditKind.Block)
				{
					MarkedObject[] originals = blockData.Members().Where((MarkedObject m) => m.State().HasFlag(EditFlags.EditedInstance)).ToArray();
					if (originals.Length > 1)
					{
						this.Report(Strings.RestoreFailedSeveralOriginalInstances());
						return;
					}
					if (originals.Length == 0)
					{
						this.Report(Strings.RestoreFailedOriginalInstanceMissing());
						return;
					}
					InstanceObject originalInstance = originals[0].Target() as InstanceObject;
					if (originalInstance.Attributes.Space != blockData.Space())
					{
						this.Report(Strings.RestoreFailedOriginalInstanceInOtherSpace());
						return;
					}
					session = new Editing.BlockEditSession(_doc, originalInstance);
				}
				else
				{
					MarkedObject[] members = blockData.Members().Where((MarkedObject m) => m.State().HasFlag(EditFlags.GroupMember)).ToArray();
					if (members.Length == 0)
					{
						this.Report(Strings.RestoreFailedGroupHasNoMembers());
						return;
					}
					int index = _doc.Groups.Add();
					session = new GroupEditSession(_doc, index, members.Select((MarkedObject m) => m.Target()).ToArray(), blockData.Space());
				}
				if (!session.Reopen())
				{
					this.Report(Strings.RestoreFailed());
					return;
				}
			}
			if (StateStack.HasAny())
			{
				InstanceEditDC.Instance().SetSession(StateStack.Current());
				InstanceEditDC.Instance().RequestUpdate();
				_doc.Views.Redraw();
			}
		}

		private void Report(string message)
		{
			RhinoApp.WriteLine(message);
			Dialogs.ShowMessage(message, Strings.RestoreMessageTitle());
		}

		private BlockData[] CollectBlocks()
		{
			Dictionary<int, BlockData> dictionary = new Dictionary<int, BlockData>();
			foreach (RhinoObject rhinoObject in _doc.Objects.GetObjectList(new ObjectEnumeratorSettings
			{
				IncludeGrips = false,
				HiddenObjects = true,
				IncludeLights = true,
				LockedObjects = true,
				DeletedObjects = false,
				ReferenceObjects = true
			}))
			{
				EditRecord record;
				if (ObjectDataExtensions.TryGetEditRecord(rhinoObject, out record) && record.GetObjectId() == rhinoObject.Id)
				{
					for (int j = 0; j < record.GetEntries().Length; j++)
					{
						EditEntry entry = record.GetEntries()[j];
						if (entry.GetKind() != EditKind.None)
						{
							BlockData blockData;
							if (!dictionary.TryGetValue(j, out blockData))
							{
								blockData = new BlockData(j, entry.GetKind(), rhinoObject.Attributes.Space);
								dictionary.Add(j, blockData);
							}
							blockData.Members().Add(new MarkedObject(entry.GetMask(), rhinoObject));
						}
					}
				}
			}
			if (dictionary.Count == 0)
			{
				return Array.Empty<BlockData>();
			}
			BlockData[] array = new BlockData[dictionary.Count];
			for (int i = 0; i < dictionary.Count; i++)
			{
				BlockData block;
				if (!dictionary.TryGetValue(i, out block))
				{
					RhinoApp.WriteLine(Strings.StoredEditLevelsInconsistent());
					return null;
				}
				array[i] = block;
			}
			return array;
		}

		private readonly struct MarkedObject
		{
			private readonly EditFlags _state;
			public EditFlags State()
			{
				return _state;
			}

			private readonly RhinoObject _target;
			public RhinoObject Target()
			{
				return _target;
			}

			public MarkedObject(EditFlags state, RhinoObject target)
			{
				_state = state;
				_target = target;
			}

			public bool IsValid()
			{
				return this.Target() != null && this.State() != EditFlags.None;
			}
		}

		private class BlockData
		{
			public int Index()
			{
				return _index;
			}

			public List<MarkedObject> Members()
			{
				return _members;
			}

			public EditKind Kind()
			{
				return _kind;
			}

			public ActiveSpace Space()
			{
				return _space;
			}

			private readonly int _index;
			private readonly List<MarkedObject> _members = new List<MarkedObject>();
			private readonly EditKind _kind;
			private readonly ActiveSpace _space;

			public BlockData(int index, EditKind kind, ActiveSpace space)
			{
				_index = index;
				_kind = kind;
				_space = space;
			}
		}
	}
}
