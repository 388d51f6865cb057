namespace AlnoNor
{
    using System;
    using System.Collections.Generic;
    using Rhino;
    using Rhino.Commands;
    using Rhino.Input;
    using Rhino.Input.Custom;

    class OptionGetter : IDisposable
    {
        public delegate void Callback(RhinoDoc doc, OptionGetter getter, PreviewConduit preview);
        readonly Command command;
        readonly GetOption getOption;
        readonly RhinoDoc doc;
        readonly List<OptionEntry> options = new List<OptionEntry>();
        readonly PreviewConduit preview = new PreviewConduit();
        readonly bool persist;
        public OptionGetter(RhinoDoc doc, string prompt, Command command = null, bool acceptNothing = true, bool persist = true)
        {
            this.doc = doc;
            this.doc.Views.Redraw();
            this.command = command;
            getOption = new GetOption();
            getOption.SetCommandPrompt(prompt);
            getOption.AcceptNothing(acceptNothing);
            this.persist = persist;
        }
        public event Callback Changed;
        public void AddDouble(string name, double value, double lower = double.NaN, double upper = double.NaN)
        {
            if (command != null && persist) value = command.Settings.GetDouble(name, value);
            OptionDouble option;
            switch ((!double.IsNaN(lower) ? 1 : 0) + (!double.IsNaN(upper) ? 4 : 0))
            {
                case 5: option = new OptionDouble(value, lower, upper); break;
                case 1: option = new OptionDouble(value, true, lower); break;
                case 4: option = new OptionDouble(value, false, upper); break;
                default: option = new OptionDouble(value); break;
            }
            options.Add(new OptionEntry { Name = name, DoubleOption = option, Kind = OptionKind.Double, Value = value });
        }
        public void AddToggle(string name, bool value, string offValue, string onValue)
        {
            if (command != null && persist) value = command.Settings.GetBool(name, value);
            options.Add(new OptionEntry { Name = name, ToggleOption = new OptionToggle(value, offValue, onValue), Kind = OptionKind.Toggle, Value = value });
        }
        public void AddInteger(string name, int value, int lower, int upper)
        {
            if (command != null && persist) value = command.Settings.GetInteger(name, value);
            options.Add(new OptionEntry { Name = name, IntegerOption = new OptionInteger(value, lower, upper), Kind = OptionKind.Integer, Value = value });
        }
        public GetResult Get()
        {
            if (Changed != null) { preview.Enabled = true; preview.Clear(); Changed(doc, this, preview); doc.Views.Redraw(); }
            GetResult result;
            while (true)
            {
                getOption.ClearCommandOptions();
                for (int i = 0; i < options.Count; i++)
                {
                    var entry = options[i];
                    switch (entry.Kind)
                    {
                        case OptionKind.Double: var doubleOption = entry.DoubleOption; entry.Index = getOption.AddOptionDouble(entry.Name, ref doubleOption); break;
                        case OptionKind.Integer: var integerOption = entry.IntegerOption; entry.Index = getOption.AddOptionInteger(entry.Name, ref integerOption); break;
                        case OptionKind.Toggle: var toggleOption = entry.ToggleOption; entry.Index = getOption.AddOptionToggle(entry.Name, ref toggleOption); break;
                    }
                }
                result = getOption.Get();
                if (result != GetResult.Option) break;
                var selected = getOption.Option();
                if (selected != null)
                {
                    for (int i = 0; i < options.Count; i++)
                    {
                        var entry = options[i];
                        if (entry.Index != selected.Index) continue;
                        switch (entry.Kind)
                        {
                            case OptionKind.Double: entry.Value = entry.DoubleOption.CurrentValue; break;
                            case OptionKind.Integer: entry.Value = entry.IntegerOption.CurrentValue; break;
                            case OptionKind.Toggle: entry.Value = entry.ToggleOption.CurrentValue; break;
                        }
                    }
                    doc.Views.Redraw();
                }
                if (Changed != null)
                {
                    preview.Clear(); Changed(doc, this, preview); doc.Views.Redraw();
                }
            }
            if (command != null && persist)
                for (int i = 0; i < options.Count; i++)
                {
                    var entry = options[i];
                    switch (entry.Kind)
                    {
                        case OptionKind.Double: command.Settings.SetDouble(entry.Name, (double)entry.Value); break;
                        case OptionKind.Integer: command.Settings.SetInteger(entry.Name, (int)entry.Value); break;
                        case OptionKind.Toggle: command.Settings.SetBool(entry.Name, (bool)entry.Value); break;
                    }
                }
            if (Changed != null) { preview.Clear(); preview.Enabled = false; }
            return result;
        }
        public bool GetBool(string name)
        {
            foreach (var entry in options)
                if (name == entry.Name) return (bool)entry.Value;
            return false;
        }
        public double GetDouble(string name)
        {
            foreach (var entry in options)
                if (name == entry.Name) return (double)entry.Value;
            return -1;
        }
        public int GetInteger(string name)
        {
            foreach (var entry in options)
                if (name == entry.Name) return (int)entry.Value;
            return -1;
        }
        public void Dispose()
        {
            for (int i = 0; i < options.Count; i++)
            {
                var entry = options[i];
                switch (entry.Kind)
                {
                    case OptionKind.Double: entry.DoubleOption.Dispose(); break;
                    case OptionKind.Integer: entry.IntegerOption.Dispose(); break;
                    case OptionKind.Toggle: entry.ToggleOption.Dispose(); break;
                }
            }
            getOption.Dispose();
            preview.Clear();
        }
    }

    class OptionEntry
    {
        string name;
        public string Name { get => name; set => name = value.Replace(Strings.Space(), Strings.Empty()); }
        public OptionKind Kind;
        public int Index;
        public object Value;
        public OptionDouble DoubleOption;
        public OptionToggle ToggleOption;
        public OptionInteger IntegerOption;
    }
}
