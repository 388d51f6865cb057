using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;

namespace AlnoNor.Commands.EditorCommands
{
    [CommandStyle(Style.NotUndoable)]
    public class BlockFocusCommand : Command
    {
        private readonly Dictionary<Guid, 뵊.뵑> _undoCash = new Dictionary<Guid, 뵊.뵑>();

        public BlockFocusCommand()
        {
            Instance = this;
        }

        public override Guid Id => new Guid(a.bl.봴봂());

        /// <summary>
        /// The only instance of the BlockFocusCommand command.
        /// </summary>
        public static BlockFocusCommand Instance { get; private set; }

        public override string EnglishName => a.bl.봴봹();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            뵊.뵡.뵊(뵊.볺.객체포커스);
            var selectedIObjects = doc.Objects.GetSelectedObjects(true, false).Select(e => e.Id).ToHashSet();
            뵊.뵝 editor = 뵊.볶.뵊();

            if (editor != null)
            {
                editor.봢().뵊(selectedIObjects);
            }
            else
            {
                var objectEnumeratorSettings = new ObjectEnumeratorSettings
                {
                    HiddenObjects = true,
                    LockedObjects = true,
                    NormalObjects = true,
                    DeletedObjects = false,
                    IncludeLights = true,
                    IncludeGrips = false,
                    ReferenceObjects = true
                };

                var objects = doc.Objects.GetObjectList(objectEnumeratorSettings);

                if (selectedIObjects != null && selectedIObjects.Count > 0)
                {
                    using (var commandGroup = new 뵊.봺.ae(a.bl.봴봌(), doc))
                    {
                        var tag = new UndoState(this._undoCash);
                        doc.AddCustomUndoEvent(a.bl.봴봌(), Undo, tag);

                        foreach (var obj in objects)
                        {
                            if (!this._undoCash.ContainsKey(obj.Id))
                            {
                                this._undoCash[obj.Id] = GetState(obj);
                            }

                            if (selectedIObjects.Contains(obj.Id))
                            {
                                ApplyState(doc, 뵊.뵑.봕, obj);
                            }
                            else
                            {
                                ApplyState(doc, 뵊.뵑.봚, obj);
                            }
                        }
                    }

                    RhinoApp.WriteLine($"객체포커스: {selectedIObjects.Count}개 제외 객체, {this._undoCash.Count}개 객체 숨김");
                }
                else if (this._undoCash.Count > 0)
                {
                    using (var commandGroup = new 뵊.봺.ae(a.bl.봴봧(), doc))
                    {
                        var tag = new UndoState(this._undoCash);
                        doc.AddCustomUndoEvent(a.bl.봴봧(), Undo, tag);

                        foreach (var obj in objects)
                        {
                            if (!this._undoCash.TryGetValue(obj.Id, out var state))
                            {
                                ApplyState(doc, 뵊.뵑.봕, obj);
                                continue;
                            }
                            else if (obj.IsNormal)
                            {
                                continue;
                            }

                            ApplyState(doc, state, obj);
                        }
                    }

                    RhinoApp.WriteLine($"객체포커스: {this._undoCash.Count}개 객체 복구");
                    this._undoCash.Clear();
                }
                else
                {
                    RhinoApp.WriteLine("객체포커스: 이미 모든 객체 활성화");
                }
            }

            doc.Views.Redraw();
            return Result.Success;
        }

        public void Undo(object obj, CustomUndoEventArgs args)
        {
            if (args.Tag is UndoState tag)
            {
                this._undoCash.Clear();

                foreach (var entry in tag.Entries)
                {
                    this._undoCash[entry.Key] = entry.Value;
                }

                args.Document.ClearRedoRecords();
            }
        }

        private static 뵊.뵑 GetState(Rhino.DocObjects.RhinoObject rhinoObject)
        {
            if (rhinoObject.IsLocked)
                return 뵊.뵑.뵊;
            if (rhinoObject.IsHidden)
                return 뵊.뵑.봚;
            return 뵊.뵑.봕;
        }

        private static void ApplyState(RhinoDoc doc, 뵊.뵑 state, Rhino.DocObjects.RhinoObject rhinoObject)
        {
            switch (state)
            {
                case 뵊.뵑.뵊:
                    if (rhinoObject.IsLocked)
                    {
                        return;
                    }

                    var objRef1 = new Rhino.DocObjects.ObjRef(rhinoObject);

                    if (rhinoObject.IsHidden)
                    {
                        doc.Objects.Show(objRef1, true);
                    }

                    doc.Objects.Lock(objRef1, true);
                    objRef1.Dispose();
                    break;

                case 뵊.뵑.봚:
                    if (rhinoObject.IsHidden)
                    {
                        return;
                    }

                    var objRef2 = new Rhino.DocObjects.ObjRef(rhinoObject);

                    if (rhinoObject.IsLocked)
                    {
                        doc.Objects.Unlock(objRef2, true);
                    }

                    doc.Objects.Hide(objRef2, true);
                    objRef2.Dispose();
                    break;

                case 뵊.뵑.봕:
                    if (rhinoObject.IsNormal)
                    {
                        return;
                    }

                    var objRef3 = new Rhino.DocObjects.ObjRef(rhinoObject);

                    if (rhinoObject.IsLocked)
                    {
                        doc.Objects.Unlock(objRef3, true);
                    }

                    doc.Objects.Show(objRef3, true);
                    objRef3.Dispose();
                    break;
            }
        }

        private readonly struct UndoState
        {
            private readonly KeyValuePair<Guid, 뵊.뵑>[] _entries;

            public KeyValuePair<Guid, 뵊.뵑>[] Entries => this._entries;

            public UndoState(Dictionary<Guid, 뵊.뵑> dic) =>
                this._entries = dic.ToArray();
        }
    }
}
