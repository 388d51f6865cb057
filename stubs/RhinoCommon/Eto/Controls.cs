// Stand-in for the host's API (Eto.Forms): controls and layouts. A control keeps its state and events; a shown
// window lists its controls in layout order and lets typed input set the interactive ones (see Window).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Eto.Drawing;

namespace Eto.Forms
{
    public enum Orientation { Horizontal, Vertical }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum WrapMode { None, Word, Character }

    public class MouseEventArgs : EventArgs
    {
        public PointF Location { get; }
    }

    public abstract class Control : IDisposable
    {
        public Size Size { get; set; } = new Size(-1, -1);
        public int Width { get => Size.Width; set => Size = new Size(value, Size.Height); }
        public int Height { get => Size.Height; set => Size = new Size(Size.Width, value); }
        public Color BackgroundColor { get; set; }
        public bool IsDisposed { get; private set; }

        public event EventHandler<MouseEventArgs> MouseDown, MouseUp, MouseMove;

        public void Dispose() => Dispose(true);
        protected virtual void Dispose(bool disposing) { IsDisposed = true; }

        /// <summary>The controls inside this one, in layout order.</summary>
        internal virtual IEnumerable<Control> Children => Enumerable.Empty<Control>();

        /// <summary>True when typed input can set or click the control (it gets a number).</summary>
        internal virtual bool IsInput => false;

        /// <summary>The name typed input may use instead of the number (spaces are ignored).</summary>
        internal virtual string InputName => null;

        /// <summary>What the control shows, one or more lines; null when it shows no text.</summary>
        internal virtual string Describe() => null;

        /// <summary>Takes a typed value (null: the control was named alone); returns an error or null.</summary>
        internal virtual string Take(string value) => "This control takes no input.";
    }

    public abstract class TextControl : Control
    {
        public virtual string Text { get; set; } = "";
        public Font Font { get; set; }
        public Color TextColor { get; set; }
    }

    public class Label : TextControl
    {
        public WrapMode Wrap { get; set; } = WrapMode.Word;
        internal override string Describe() => string.IsNullOrEmpty(Text) ? null : Text;
    }

    public class TextBox : TextControl
    {
        string text = "";

        public override string Text
        {
            get => text;
            set => text = value ?? "";
        }

        public bool ReadOnly { get; set; }
        public bool ShowBorder { get; set; } = true;
        public string PlaceholderText { get; set; }

        internal override bool IsInput => !ReadOnly;
        internal override string InputName => PlaceholderText;
        internal override string Describe() =>
            ReadOnly ? (string.IsNullOrEmpty(Text) ? null : Text)
            : string.IsNullOrEmpty(PlaceholderText) ? $"TextBox = '{Text}'" : $"TextBox '{PlaceholderText}' = '{Text}'";

        internal override string Take(string value)
        {
            if (value == null) return "Type the text as number=text or Name=text.";
            Text = value;
            return null;
        }
    }

    public class CheckBox : TextControl
    {
        bool? isChecked = false;

        public bool? Checked
        {
            get => isChecked;
            set
            {
                if (value == isChecked) return;
                isChecked = value;
                CheckedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler<EventArgs> CheckedChanged;

        internal override bool IsInput => true;
        internal override string InputName => Text;
        internal override string Describe() => $"CheckBox '{Text}' = {(Checked.HasValue ? Checked.Value.ToString() : "Indeterminate")}";

        internal override string Take(string value)
        {
            if (value == null) { Checked = !(Checked ?? false); return null; }
            if (!bool.TryParse(value, out bool b)) return $"A check box takes true or false, not '{value}'.";
            Checked = b;
            return null;
        }
    }

    public class Button : TextControl
    {
        public event EventHandler<EventArgs> Click;

        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);

        internal override bool IsInput => true;
        internal override string InputName => Text;
        internal override string Describe() => $"Button '{Text}'";

        internal override string Take(string value)
        {
            if (value != null) return "A button takes no value: type its number or text to click it.";
            PerformClick();
            return null;
        }
    }

    public class ListItem
    {
        string key;
        public string Text { get; set; }
        /// <summary>The item's key; its text when no key was given.</summary>
        public string Key { get => key ?? Text; set => key = value; }
        public object Tag { get; set; }
    }

    public class ListItemCollection : Collection<ListItem> { }

    public interface IIndirectBinding<T>
    {
        T GetValue(object dataItem);
    }

    public static class Binding
    {
        public static IIndirectBinding<TValue> Delegate<T, TValue>(Func<T, TValue> getValue) => new DelegateBinding<T, TValue>(getValue);

        sealed class DelegateBinding<T, TValue> : IIndirectBinding<TValue>
        {
            readonly Func<T, TValue> getValue;
            public DelegateBinding(Func<T, TValue> getValue) { this.getValue = getValue; }
            public TValue GetValue(object dataItem) => dataItem is T item ? getValue(item) : default;
        }
    }

    /// <summary>A list of check boxes; typed input sets the checked keys: number=key1,key2 (an item's text stands for its key).</summary>
    public class CheckBoxList : Control
    {
        readonly HashSet<string> selected = new HashSet<string>();

        public Orientation Orientation { get; set; } = Orientation.Vertical;
        public ListItemCollection Items { get; } = new ListItemCollection();
        public IIndirectBinding<string> ItemToolTipBinding { get; set; }

        public IEnumerable<string> SelectedKeys
        {
            get => Items.Select(i => i.Key).Where(selected.Contains).ToList();
            set
            {
                var keys = new HashSet<string>(value ?? Enumerable.Empty<string>());
                selected.Clear();
                selected.UnionWith(keys);
            }
        }

        internal override bool IsInput => true;

        internal override string Describe() =>
            "CheckBoxList" + string.Concat(Items.Select(i =>
            {
                string tip = ItemToolTipBinding?.GetValue(i);
                return $"{Environment.NewLine}  [{(selected.Contains(i.Key) ? "x" : " ")}] {i.Text}{(string.IsNullOrEmpty(tip) || tip == i.Text ? "" : $"  ({tip})")}";
            }));

        internal override string Take(string value)
        {
            if (value == null) return "Type the checked items as number=key1,key2 (or their texts; number= checks none).";
            var keys = new List<string>();
            foreach (string part in value.Split(',').Select(p => p.Trim()).Where(p => p.Length > 0))
            {
                var item = Items.FirstOrDefault(i => string.Equals(i.Key, part, StringComparison.OrdinalIgnoreCase))
                           ?? Items.FirstOrDefault(i => string.Equals(i.Text, part, StringComparison.OrdinalIgnoreCase));
                if (item == null) return $"No item '{part}' in the list.";
                keys.Add(item.Key);
            }
            SelectedKeys = keys;
            return null;
        }
    }

    public class Panel : Control
    {
        public Control Content { get; set; }
        public Padding Padding { get; set; }
        internal override IEnumerable<Control> Children => Content == null ? Enumerable.Empty<Control>() : new[] { Content };
    }

    public class Scrollable : Panel { }

    public abstract class Layout : Control
    {
        public Padding Padding { get; set; }
    }

    public class StackLayoutItem
    {
        public StackLayoutItem(Control control, bool expand = false) { Control = control; }
        public Control Control { get; set; }
        public HorizontalAlignment? HorizontalAlignment { get; set; }
        public static implicit operator StackLayoutItem(Control control) => new StackLayoutItem(control);
    }

    public class StackLayout : Layout
    {
        public StackLayout() { }
        public StackLayout(params StackLayoutItem[] items) { foreach (var item in items) Items.Add(item); }
        public Orientation Orientation { get; set; } = Orientation.Vertical;
        public int Spacing { get; set; }
        public HorizontalAlignment HorizontalContentAlignment { get; set; } = HorizontalAlignment.Left;
        public VerticalAlignment VerticalContentAlignment { get; set; } = VerticalAlignment.Top;
        public Collection<StackLayoutItem> Items { get; } = new Collection<StackLayoutItem>();
        internal override IEnumerable<Control> Children => Items.Where(i => i?.Control != null).Select(i => i.Control);
    }

    public class TableCell
    {
        public TableCell(Control control, bool scaleWidth = false) { Control = control; }
        public Control Control { get; set; }
        public static implicit operator TableCell(Control control) => new TableCell(control);
    }

    public class TableRow
    {
        public TableRow() { }
        public TableRow(params TableCell[] cells) { foreach (var cell in cells) Cells.Add(cell); }
        public Collection<TableCell> Cells { get; } = new Collection<TableCell>();
    }

    public class TableLayout : Layout
    {
        public Size Spacing { get; set; }
        public Collection<TableRow> Rows { get; } = new Collection<TableRow>();
        internal override IEnumerable<Control> Children =>
            Rows.Where(r => r != null).SelectMany(r => r.Cells).Where(c => c?.Control != null).Select(c => c.Control);
    }

    /// <summary>A layout built row by row with Add.</summary>
    public class DynamicLayout : Layout
    {
        readonly List<Control> controls = new List<Control>();
        public Size Spacing { get; set; }
        public void Add(Control control, bool? xscale = null, bool? yscale = null) { if (control != null) controls.Add(control); }
        internal override IEnumerable<Control> Children => controls;
    }
}
