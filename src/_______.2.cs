using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.UI;
using BlockRestorer = 뵊.뵙;
namespace 뵊
{
	internal class 뵙
	{
		private readonly RhinoDoc _doc;

		public 뵙(RhinoDoc currentDocument)
		{
			_doc = currentDocument;
		}

		public void 뵊(int expectedCount)
		{
			BlockRestorer.BlockData[] array;
			if ((array = this.CollectBlocks()) == null || array.Length == 0)
			{
				this.Report(a.bl.볽봣());
				return;
			}
			if (expectedCount > 0 && expectedCount != array.Length)
			{
				this.Report(a.bl.볽봿());
			}
			봺.뵊(_doc, true);
			if (볶.뵆())
			{
				this.Report(a.bl.볽봍());
				볶.볺();
			}
			for (int i = 0; i < array.Length; i = checked(i + 1))
			{
				BlockRestorer.BlockData blockData = array[i];
				뵝 session;
				if (blockData.Kind() == 봒.봕)
				{
					BlockRestorer.MarkedObject[] originals = blockData.Members().Where((BlockRestorer.MarkedObject m) => m.State().HasFlag(볳.본)).ToArray<BlockRestorer.MarkedObject>();
					if (originals.Length > 1)
					{
						this.Report(a.bl.볽뵕());
						return;
					}
					if (originals.Length == 0)
					{
						this.Report(a.bl.볽뵖());
						return;
					}
					InstanceObject originalInstance = originals[0].Target() as InstanceObject;
					if (originalInstance.Attributes.Space != blockData.Space())
					{
						this.Report(a.bl.볽뵡());
						return;
					}
					session = new global::봕.ai(_doc, originalInstance);
				}
				else
				{
					BlockRestorer.MarkedObject[] members = blockData.Members().Where((BlockRestorer.MarkedObject m) => m.State().HasFlag(볳.봁)).ToArray<BlockRestorer.MarkedObject>();
					if (members.Length == 0)
					{
						this.Report(a.bl.볽볻());
						return;
					}
					int index = _doc.Groups.Add();
					session = new 봟(_doc, index, members.Select((BlockRestorer.MarkedObject m) => m.Target()).ToArray<RhinoObject>(), blockData.Space());
				}
				if (!session.볹())
				{
					this.Report(a.bl.볽뵞());
					return;
				}
			}
			if (볶.뵆())
			{
				봚.뵊().뵊(볶.뵊());
				봚.뵊().봪();
				_doc.Views.Redraw();
			}
		}

		private void Report(string message)
		{
			RhinoApp.WriteLine(message);
			Dialogs.ShowMessage(message, a.bl.볽봒());
		}

		private BlockRestorer.BlockData[] CollectBlocks()
		{
			Dictionary<int, BlockRestorer.BlockData> dictionary = new Dictionary<int, BlockRestorer.BlockData>();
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
				볲 b;
				if (볬.뵊(rhinoObject, out b) && b.뵊() == ((ModelComponent)rhinoObject).Id)
				{
					for (int j = 0; j < b.봕().Length; j = checked(j + 1))
					{
						볰 entry = b.봕()[j];
						if (entry.봚() != 0)
						{
							BlockRestorer.BlockData blockData;
							if (!dictionary.TryGetValue(j, out blockData))
							{
								blockData = new BlockRestorer.BlockData(j, entry.봚(), rhinoObject.Attributes.Space);
								dictionary.Add(j, blockData);
							}
							blockData.Members().Add(new BlockRestorer.MarkedObject(entry.뵊(), rhinoObject));
						}
					}
				}
			}
			if (dictionary.Count == 0)
			{
				return Array.Empty<BlockRestorer.BlockData>();
			}
			BlockRestorer.BlockData[] array = new BlockRestorer.BlockData[dictionary.Count];
			for (int i = 0; i < dictionary.Count; i = checked(i + 1))
			{
				BlockRestorer.BlockData block;
				if (!dictionary.TryGetValue(i, out block))
				{
					RhinoApp.WriteLine(a.bl.볽봫());
					return null;
				}
				array[i] = block;
			}
			return array;
		}

		private readonly struct MarkedObject
		{
			private readonly 볳 _state;
			public 볳 State()
			{
				return _state;
			}

			private readonly RhinoObject _target;
			public RhinoObject Target()
			{
				return _target;
			}

			public MarkedObject(볳 state, RhinoObject target)
			{
				_state = state;
				_target = target;
			}

			public bool IsValid()
			{
				return ((ModelComponent)this.Target()) != null && (int)this.State() != 0;
			}
		}

		private class BlockData
		{
			public int Index()
			{
				return _index;
			}

			public List<BlockRestorer.MarkedObject> Members()
			{
				return _members;
			}

			public 봒 Kind()
			{
				return _kind;
			}

			public ActiveSpace Space()
			{
				return _space;
			}

			private readonly int _index;
			private readonly List<BlockRestorer.MarkedObject> _members = new List<BlockRestorer.MarkedObject>();
			private readonly 봒 _kind;
			private readonly ActiveSpace _space;

			public BlockData(int index, 봒 kind, ActiveSpace space)
			{
				_index = index;
				_kind = kind;
				_space = space;
			}
		}
	}
}
