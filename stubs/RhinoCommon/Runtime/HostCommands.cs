// The stand-in host's own commands, not part of RhinoCommon's API: they make the input that the plug-in's
// jobs take (objects, layers, groups, blocks, selection, hidden and locked states) and list the document.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Rhino.Runtime.HostCommands
{
    static class Ask
    {
        public static bool Point(string prompt, out Point3d point) => RhinoGet.GetPoint(prompt, false, out point) == Result.Success;

        public static string Text(string prompt)
        {
            var gs = new GetString();
            gs.SetCommandPrompt(prompt);
            return gs.Get() == GetResult.String ? gs.StringResult() : null;
        }

        /// <summary>The selected objects, else objects picked by id until Enter.</summary>
        public static RhinoObject[] Objects(string prompt)
        {
            var go = new GetObject();
            go.SetCommandPrompt(prompt);
            go.SubObjectSelect = false;
            return go.GetMultiple(1, 0) == GetResult.Object ? go.Objects().Select(r => r.Object()).Where(o => o != null).ToArray() : null;
        }

        public static string Format(double d) => d.ToString("0.###", CultureInfo.InvariantCulture);
        public static string Format(Point3d p) => $"{Format(p.X)},{Format(p.Y)},{Format(p.Z)}";
    }

    abstract class AddCommand : Command
    {
        protected Result Add(RhinoDoc doc, GeometryBase geometry)
        {
            var id = doc.Objects.Add(geometry);
            if (id == Guid.Empty) { RhinoApp.WriteLine("Unable to add the object."); return Result.Failure; }
            RhinoApp.WriteLine($"Added {id}");
            doc.Views.Redraw();
            return Result.Success;
        }
    }

    class PointCommand : AddCommand
    {
        public override string EnglishName => "Point";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c0001");
        protected override Result RunCommand(RhinoDoc doc, RunMode mode) =>
            Ask.Point("Location of point object", out var p) ? Add(doc, new Rhino.Geometry.Point(p)) : Result.Cancel;
    }

    class LineCommand : AddCommand
    {
        public override string EnglishName => "Line";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c0002");
        protected override Result RunCommand(RhinoDoc doc, RunMode mode) =>
            RhinoGet.GetLine(out var line) == Result.Success ? Add(doc, new LineCurve(line.From, line.To)) : Result.Cancel;
    }

    class PolylineCommand : AddCommand
    {
        public override string EnglishName => "Polyline";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c0003");
        protected override Result RunCommand(RhinoDoc doc, RunMode mode) =>
            RhinoGet.GetPolyline(out var polyline) == Result.Success ? Add(doc, new PolylineCurve(polyline)) : Result.Cancel;
    }

    /// <summary>A box between two opposite corners (a closed Brep), or with MeshBox, a mesh box.</summary>
    class BoxCommand : AddCommand
    {
        public override string EnglishName => "Box";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c0004");
        protected virtual GeometryBase Make(BoundingBox box) => Brep.CreateFromBox(box);
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!Ask.Point("First corner", out var a) || !Ask.Point("Opposite corner", out var b)) return Result.Cancel;
            var box = new BoundingBox(a, b);
            if (!box.IsValid) return Result.Failure;
            return Add(doc, Make(box));
        }
    }

    class MeshBoxCommand : BoxCommand
    {
        public override string EnglishName => "MeshBox";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c0005");
        protected override GeometryBase Make(BoundingBox box) => Mesh.CreateFromBox(box, 1, 1, 1);
    }

    class TextCommand : AddCommand
    {
        public override string EnglishName => "Text";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c0006");
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!Ask.Point("Start point", out var p)) return Result.Cancel;
            string text = Ask.Text("Text");
            if (string.IsNullOrEmpty(text)) return Result.Cancel;
            var plane = Plane.WorldXY;
            plane.Origin = p;
            return Add(doc, new TextEntity { PlainText = text, Plane = plane, TextHeight = doc.DimStyles.Current.TextHeight });
        }
    }

    /// <summary>-Layer: New=name (Parent::Child makes a sublayer), Current=name, Select=name (selects it in the layer panel; Select=none clears), Off=name, On=name.</summary>
    class LayerCommand : Command
    {
        public override string EnglishName => "Layer";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c0007");
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var names = new[] { "New", "Current", "Select", "Off", "On" };
            while (true)
            {
                string token = Host.Next("Layer option ( New Current Select Off On )");
                if (token == null) return Result.Cancel;
                if (Host.IsEnter(token)) return Result.Success;
                string option = Host.SplitOption(token, out string value);
                option = names.FirstOrDefault(n => Host.MatchesName(option, n));
                if (option == null) { RhinoApp.WriteLine($"Unknown option: {token}"); continue; }
                value ??= Host.Next($"Layer name for {option}");
                if (value == null) return Result.Cancel;
                if (option == "New") { New(doc, value); continue; }
                if (option == "Select" && value.Equals("none", StringComparison.OrdinalIgnoreCase)) { doc.Layers.SelectedInPanel.Clear(); continue; }
                int index = doc.Layers.FindByFullPath(value, -1);
                if (index < 0) index = doc.Layers.FindName(value)?.Index ?? -1;
                if (index < 0) { RhinoApp.WriteLine($"Layer \"{value}\" not found."); continue; }
                switch (option)
                {
                    case "Current": doc.Layers.SetCurrentLayerIndex(index, true); break;
                    case "Select": if (!doc.Layers.SelectedInPanel.Contains(index)) doc.Layers.SelectedInPanel.Add(index); break;
                    case "Off": doc.Layers.FindIndex(index).IsVisible = false; break;
                    case "On": doc.Layers.FindIndex(index).IsVisible = true; break;
                }
            }
        }

        static void New(RhinoDoc doc, string path)
        {
            int split = path.LastIndexOf("::", StringComparison.Ordinal);
            var layer = new Layer { Name = split < 0 ? path : path.Substring(split + 2) };
            if (split >= 0)
            {
                var parent = doc.Layers.FindIndex(doc.Layers.FindByFullPath(path.Substring(0, split), -1));
                if (parent == null) { RhinoApp.WriteLine($"Parent layer \"{path.Substring(0, split)}\" not found."); return; }
                layer.ParentLayerId = parent.Id;
            }
            int index = doc.Layers.Add(layer);
            RhinoApp.WriteLine(index < 0 ? $"Unable to add layer \"{path}\"." : $"Added layer {index} \"{path}\".");
        }
    }

    class GroupCommand : Command
    {
        public override string EnglishName => "Group";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c0008");
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var objects = Ask.Objects("Select objects to group");
            if (objects == null) return Result.Cancel;
            int index = doc.Groups.Add(objects.Select(o => o.Id));
            RhinoApp.WriteLine($"Added group {index} \"{doc.Groups.FindIndex(index).Name}\" with {objects.Length} objects.");
            return Result.Success;
        }
    }

    /// <summary>Makes a block definition from the objects and puts one instance in their place.</summary>
    class BlockCommand : Command
    {
        public override string EnglishName => "Block";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c0009");
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var objects = Ask.Objects("Select objects to define block");
            if (objects == null || !Ask.Point("Block base point", out var basePoint)) return Result.Cancel;
            string name = Ask.Text("Block definition name");
            if (string.IsNullOrEmpty(name)) return Result.Cancel;
            int index = doc.InstanceDefinitions.Add(name, "", basePoint, objects.Select(o => o.Geometry), objects.Select(o => o.Attributes));
            if (index < 0) { RhinoApp.WriteLine($"Unable to define block \"{name}\"."); return Result.Failure; }
            foreach (var o in objects) doc.Objects.Delete(o, true, true);
            var id = doc.Objects.AddInstanceObject(index, Transform.Translation(basePoint - Point3d.Origin));
            RhinoApp.WriteLine($"Defined block {index} \"{name}\"; added instance {id}");
            doc.Views.Redraw();
            return Result.Success;
        }
    }

    /// <summary>-Insert: a block name (or File=path for a block linked to a file), then the insertion point, with options Scale and Rotation (degrees about Z).</summary>
    class InsertCommand : Command
    {
        public override string EnglishName => "Insert";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c000a");
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            int index = -1;
            while (index < 0)
            {
                string token = Host.Next("Block name ( File )");
                if (token == null || Host.IsEnter(token)) return Result.Cancel;
                string option = Host.SplitOption(token, out string path);
                if (path != null && option.Equals("File", StringComparison.OrdinalIgnoreCase))
                {
                    string name = System.IO.Path.GetFileNameWithoutExtension(path);
                    index = doc.InstanceDefinitions.Find(name)?.Index ?? doc.InstanceDefinitions.AddLinked(name, path);
                    if (index < 0) { RhinoApp.WriteLine($"Unable to read {path}"); return Result.Failure; }
                }
                else if ((index = doc.InstanceDefinitions.Find(token)?.Index ?? -1) < 0) RhinoApp.WriteLine($"Block \"{token}\" not found.");
            }
            var scale = new OptionDouble(1, true, 1e-9);
            var rotation = new OptionDouble(0);
            var gp = new GetPoint();
            gp.SetCommandPrompt("Insertion point");
            gp.AddOptionDouble("Scale", ref scale);
            gp.AddOptionDouble("Rotation", ref rotation);
            GetResult r;
            while ((r = gp.Get()) == GetResult.Option) { }
            if (r != GetResult.Point) return Result.Cancel;
            var xform = Transform.Translation(gp.Point() - Point3d.Origin) * Transform.Rotation(rotation.CurrentValue * Math.PI / 180, Point3d.Origin) * Transform.Scale(Point3d.Origin, scale.CurrentValue);
            var id = doc.Objects.AddInstanceObject(index, xform);
            RhinoApp.WriteLine($"Added instance {id}");
            doc.Views.Redraw();
            return id == Guid.Empty ? Result.Failure : Result.Success;
        }
    }

    abstract class ObjectsCommand : Command
    {
        protected abstract bool Apply(RhinoDoc doc, RhinoObject o);
        protected virtual string Prompt => $"Select objects to {EnglishName.ToLowerInvariant()}";
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var objects = Ask.Objects(Prompt);
            if (objects == null) return Result.Cancel;
            int n = objects.Count(o => Apply(doc, o));
            RhinoApp.WriteLine($"{EnglishName}: {n} of {objects.Length} objects.");
            doc.Views.Redraw();
            return Result.Success;
        }
    }

    class DeleteCommand : ObjectsCommand
    {
        public override string EnglishName => "Delete";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c000b");
        protected override bool Apply(RhinoDoc doc, RhinoObject o) => doc.Objects.Delete(o, true);
    }

    class HideCommand : ObjectsCommand
    {
        public override string EnglishName => "Hide";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c000c");
        protected override bool Apply(RhinoDoc doc, RhinoObject o) => doc.Objects.Hide(o, true);
    }

    class LockCommand : ObjectsCommand
    {
        public override string EnglishName => "Lock";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c000d");
        protected override bool Apply(RhinoDoc doc, RhinoObject o) => doc.Objects.Lock(o, true);
    }

    /// <summary>Show and Unlock act on every hidden (locked) object, as Rhino's commands of these names do.</summary>
    class ShowCommand : Command
    {
        public override string EnglishName => "Show";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c000e");
        protected virtual bool Unlock => false;
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var all = doc.Objects.GetObjectList(new ObjectEnumeratorSettings { HiddenObjects = true }).ToList();
            int n = all.Count(o => Unlock ? doc.Objects.Unlock(o, true) : doc.Objects.Show(o, true));
            RhinoApp.WriteLine($"{EnglishName}: {n} objects.");
            doc.Views.Redraw();
            return Result.Success;
        }
    }

    class UnlockCommand : ShowCommand
    {
        public override string EnglishName => "Unlock";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c000f");
        protected override bool Unlock => true;
    }

    [CommandStyle(Style.NotUndoable)]
    class SelAllCommand : Command
    {
        public override string EnglishName => "SelAll";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c0010");
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            int n = doc.Objects.Select(doc.Objects.Select(o => o.Id), true);
            RhinoApp.WriteLine($"{n} objects selected.");
            return Result.Success;
        }
    }

    [CommandStyle(Style.NotUndoable)]
    class SelNoneCommand : Command
    {
        public override string EnglishName => "SelNone";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c0011");
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            doc.Objects.UnselectAll();
            return Result.Success;
        }
    }

    /// <summary>Selects the objects whose ids (or unique starts of ids, or names) are typed, until Enter.</summary>
    [CommandStyle(Style.NotUndoable)]
    class SelIdCommand : Command
    {
        public override string EnglishName => "SelID";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c0012");
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            while (true)
            {
                string token = Host.Next("Object ID to select. Press Enter when done");
                if (token == null) return Result.Cancel;
                if (Host.IsEnter(token)) return Result.Success;
                var o = Host.FindObject(doc, token);
                if (o == null || !doc.Objects.Select(o.Id, true)) RhinoApp.WriteLine($"Unable to select {token}.");
            }
        }
    }

    [CommandStyle(Style.NotUndoable)]
    class UndoCommand : Command
    {
        public override string EnglishName => "Undo";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c0013");
        protected virtual bool Redo => false;
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            string name = Redo ? doc.LastRedoName : doc.LastUndoName;
            if (!(Redo ? doc.Redo() : doc.Undo())) { RhinoApp.WriteLine(Redo ? "Nothing to redo." : "Nothing to undo."); return Result.Nothing; }
            RhinoApp.WriteLine($"{(Redo ? "Redoing" : "Undoing")} {name}");
            doc.Views.Redraw();
            return Result.Success;
        }
    }

    class RedoCommand : UndoCommand
    {
        public override string EnglishName => "Redo";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c0014");
        protected override bool Redo => true;
    }

    /// <summary>Lists the document: objects, layers, groups and block definitions.</summary>
    [CommandStyle(Style.NotUndoable)]
    class ListCommand : Command
    {
        public override string EnglishName => "List";
        public override Guid Id => new Guid("5b5e5a1e-7d1b-4c5e-9a70-0a0f3a1c0015");
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            RhinoApp.WriteLine(Describe(doc));
            return Result.Success;
        }

        internal static string Describe(RhinoDoc doc)
        {
            var text = new StringBuilder();
            var objects = doc.Objects.GetObjectList(new ObjectEnumeratorSettings { HiddenObjects = true, IncludeLights = true }).ToList();
            text.AppendLine($"Objects ({objects.Count}):");
            foreach (var o in objects) text.AppendLine("  " + Describe(doc, o));
            text.AppendLine("Layers:");
            foreach (var l in doc.Layers)
                text.AppendLine($"  {l.Index} {l.FullPath}{(l.Index == doc.Layers.CurrentLayerIndex ? " current" : "")}{(l.IsVisible ? "" : " off")}{(l.IsLocked ? " locked" : "")}{(doc.Layers.SelectedInPanel.Contains(l.Index) ? " selected-in-panel" : "")} colour={l.Color.Name}");
            text.AppendLine("Groups:");
            foreach (var g in doc.Groups) text.AppendLine($"  {g.Index} {g.Name} members={string.Join(",", doc.Groups.GroupMembers(g.Index).Select(o => o.Id.ToString().Substring(0, 8)))}");
            text.AppendLine("Block definitions:");
            foreach (var d in doc.InstanceDefinitions)
            {
                text.AppendLine($"  {d.Index} {d.Name}{(d.Description.Length > 0 ? $" ({d.Description})" : "")}{(d.UpdateType != InstanceDefinitionUpdateType.Static ? $" linked to {d.SourceArchive}" : "")} instances={d.GetReferences(0).Length}");
                foreach (var m in d.GetObjects()) text.AppendLine("    " + Describe(doc, m));
            }
            return text.ToString().TrimEnd();
        }

        static string Describe(RhinoDoc doc, RhinoObject o)
        {
            var a = o.Attributes;
            var groups = a.GetGroupList()?.Select(g => doc.Groups.FindIndex(g)?.Name ?? g.ToString());
            var state = new List<string>();
            if (o.IsHidden) state.Add("hidden");
            if (o.IsLocked) state.Add("locked");
            if (o.IsSelected(false) != 0) state.Add("selected");
            var box = o.Geometry.GetBoundingBox(true);
            string kind = o is InstanceObject io ? $"Block instance of \"{io.InstanceDefinition?.Name}\"" : o.Geometry.ToString();
            return $"{o.Id} {kind} layer={doc.Layers[a.LayerIndex]?.FullPath}" +
                (a.Name.Length > 0 ? $" name={a.Name}" : "") +
                $" colour={(a.ColorSource == ObjectColorSource.ColorFromObject ? a.ObjectColor.Name : "by-layer")}" +
                (groups != null ? $" groups={string.Join(",", groups)}" : "") +
                (state.Count > 0 ? " " + string.Join(" ", state) : "") +
                (box.IsValid ? $" box={Ask.Format(box.Min)} to {Ask.Format(box.Max)}" : "");
        }
    }
}
