using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.Runtime;
using System;
using System.Linq;

namespace 뵊
{
    internal static class 뵂
    {
        public static void 뵊(Rhino.RhinoDoc doc, out bool started)
        {
            started = false;

            if (봉.뵊(봁.뵈))
            {
                뵡.뵊(볺.GroupEditBlocked);
                return;
            }

            if (Rhino.Commands.Command.InCommand())
            {
                return;
            }

            RhinoObject[] objects;
            if (뵊(doc, out objects))
            {
                started = true;
                EventHandler onIdle = null;
                onIdle = (sender, args) =>
                {
                    Rhino.RhinoApp.Idle -= onIdle;
                    AlnoNor.Commands.EditorCommands.GroupEditCommand.StartGroupEdit(doc, objects);
                };
                Rhino.RhinoApp.Idle += onIdle;
                return;
            }
        }

        public static bool 뵊(Rhino.RhinoDoc doc, out RhinoObject[] selected)
        {
            var result = false;
            selected = doc.Objects.GetSelectedObjects(true, false).ToArray();
            foreach (var o in selected)
            {
                if (o.Attributes.GroupCount > 0)
                {
                    result = true;
                    break;
                }
            }

            if (selected.Length == 1 & result)
            {
                var obj = selected[0];
                obj.Attributes.RemoveFromAllGroups();
                obj.CommitChanges();

                Rhino.UI.Dialogs.ShowMessage(볱.봗(), 볱.봕봐());

                return false;
            }
            else
                return result;
        }

        public static int 뵊(Rhino.RhinoDoc doc, RhinoObject[] objects, bool allowNormalize)
        {
            if (objects == null)
            {
                RhinoObject[] selectedObjects;
                if (뵂.뵊(doc, out selectedObjects))
                    objects = selectedObjects;
                else
                {
                    var getObject = new Rhino.Input.Custom.GetObject();
                    getObject.GroupSelect = true;
                    getObject.SetCommandPrompt(볱.봕봣());
                    getObject.AcceptNothing(true);
                    getObject.GeometryFilter = Rhino.DocObjects.ObjectType.AnyObject;
                    getObject.GetMultiple(1, -1);
                    if (getObject.CommandResult() != Rhino.Commands.Result.Success || getObject.ObjectCount < 1)
                    {
                        getObject.Dispose();
                        Rhino.RhinoApp.WriteLine(볱.보());
                        return -1;
                    }

                    objects = getObject.Objects().Select(o => o.Object()).ToArray();
                    getObject.Dispose();
                }
            }

            if (objects.Length == 0)
            {
                Rhino.RhinoApp.WriteLine(볱.보());
                return -1;
            }

            var candidateSet = new System.Collections.Generic.HashSet<int>();
            var count = 0;
            foreach (var rhinoObject in objects)
            {
                int[] array = rhinoObject.GetGroupList();
                if (array != null)
                {
                    if (count++ == 0)
                        candidateSet.UnionWith(array);
                    else
                        candidateSet.IntersectWith(array);
                }
            }

            objects = null;

            if (candidateSet.Count == 0)
            {
                Rhino.RhinoApp.WriteLine(볱.봊());
                return -1;
            }

            if (candidateSet.Count > 1)
            {
                if (allowNormalize)
                {
                    뵊(doc);
                    return 뵂.뵊(doc, objects, false);
                }

                Rhino.UI.Dialogs.ShowMessage(볱.봸(), 볱.봏());
                return -1;
            }
            return candidateSet.First();
        }

        public static void 뵊(Rhino.RhinoDoc doc)
        {
            Rhino.RhinoApp.WriteLine(볱.봕봸());
            var groups = doc.Groups;
            var set = new System.Collections.Generic.HashSet<int>();
            foreach (var index in groups.Select(g => g.Index).ToArray())
            {
                var members = groups.GroupMembers(index);
                if (members == null || members.Length == 1)
                {
                    groups.Delete(index);
                    continue;
                }
                var hashCode = GetBlockHashCode(members.Select(o => o.Id));
                if (set.Contains(hashCode))
                {
                    groups.Delete(index);
                }
                else
                {
                    set.Add(hashCode);
                }
            }
        }

        private static int GetBlockHashCode(System.Collections.Generic.IEnumerable<Guid> ids)
        {
            var num = 0;
            foreach (var guid in ids)
            {
                num += guid.GetHashCode();
            }
            return num;
        }
    }
}
