// Stand-in for the host's API (RhinoCommon): prompts. Each prompt takes its answer from the typed input
// (see Rhino.Runtime.Host): an option name or Name=Value, Enter, Esc, or what the prompt asks for.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;

namespace Rhino.Input
{
    public enum GetResult
    {
        NoResult = 0, Cancel = 1, Nothing = 2, Option = 3, Number = 4, Color = 5, Undo = 6, Miss = 7, Point = 8,
        Point2d = 9, Line2d = 10, Rectangle2d = 11, Object = 12, String = 13, CustomMessage = 14, Timeout = 15, Circle = 16,
        Plane = 17, Cylinder = 18, Sphere = 19, Angle = 20, Distance = 21, Direction = 22, Frame = 23
    }
}

namespace Rhino.Input.Custom
{
    public delegate bool GetObjectGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex);

    public class CommandLineOption
    {
        internal CommandLineOption(int index, string name) { Index = index; EnglishName = name; }
        public int Index { get; }
        public string EnglishName { get; }
        internal OptionToggle Toggle;
        internal OptionDouble Double;
        internal OptionInteger Integer;

        internal string Describe() =>
            Toggle != null ? $"{EnglishName}={(Toggle.CurrentValue ? Toggle.OnValue : Toggle.OffValue)}"
            : Double != null ? $"{EnglishName}={Double.CurrentValue.ToString(CultureInfo.InvariantCulture)}"
            : Integer != null ? $"{EnglishName}={Integer.CurrentValue}" : EnglishName;
    }

    public class OptionToggle : IDisposable
    {
        public OptionToggle(bool initialValue, string offValue, string onValue) { CurrentValue = initialValue; OffValue = offValue; OnValue = onValue; }
        public bool CurrentValue { get; set; }
        internal string OffValue { get; }
        internal string OnValue { get; }
        public void Dispose() { }
    }

    public class OptionDouble : IDisposable
    {
        public OptionDouble(double initialValue) : this(initialValue, double.MinValue, double.MaxValue) { }
        public OptionDouble(double initialValue, double lowerLimit, double upperLimit) { CurrentValue = initialValue; Lower = lowerLimit; Upper = upperLimit; }
        public OptionDouble(double initialValue, bool setLowerLimit, double limit)
            : this(initialValue, setLowerLimit ? limit : double.MinValue, setLowerLimit ? double.MaxValue : limit) { }
        public double CurrentValue { get; set; }
        internal double Lower { get; }
        internal double Upper { get; }
        public void Dispose() { }
    }

    public class OptionInteger : IDisposable
    {
        public OptionInteger(int initialValue, int lowerLimit, int upperLimit) { CurrentValue = initialValue; Lower = lowerLimit; Upper = upperLimit; }
        public int CurrentValue { get; set; }
        internal int Lower { get; }
        internal int Upper { get; }
        public void Dispose() { }
    }

    /// <summary>What all prompts share: the prompt text, its command-line options and the answer taken.</summary>
    public abstract class GetBaseClass : IDisposable
    {
        readonly List<CommandLineOption> options = new List<CommandLineOption>();
        static readonly Regex optionName = new Regex("^[A-Za-z][A-Za-z0-9_]*$");
        string prompt = "";
        CommandLineOption chosen;
        bool acceptNothing;
        private protected GetResult result = GetResult.NoResult;

        public void SetCommandPrompt(string prompt) { this.prompt = prompt ?? ""; }
        public void AcceptNothing(bool enable) { acceptNothing = enable; }
        protected bool acceptsNothing => acceptNothing;
        public void ClearCommandOptions() => options.Clear();

        /// <summary>Adds an option; as in Rhino, a name must be letters, digits and '_' (else it is not added and 0 is returned).</summary>
        int AddOptionItem(string englishName, Action<CommandLineOption> setup)
        {
            if (englishName == null || !optionName.IsMatch(englishName)) return 0;
            var option = new CommandLineOption(options.Count + 1, englishName);
            setup?.Invoke(option);
            options.Add(option);
            return option.Index;
        }

        public int AddOption(string englishName) => AddOptionItem(englishName, null);
        public int AddOptionToggle(string englishName, ref OptionToggle toggleValue) { var t = toggleValue; return AddOptionItem(englishName, o => o.Toggle = t); }
        public int AddOptionDouble(string englishName, ref OptionDouble numberValue) { var d = numberValue; return AddOptionItem(englishName, o => o.Double = d); }
        public int AddOptionInteger(string englishName, ref OptionInteger intValue) { var i = intValue; return AddOptionItem(englishName, o => o.Integer = i); }

        public CommandLineOption Option() => chosen;
        public Rhino.Commands.Result CommandResult() => result switch
        {
            GetResult.Cancel => Rhino.Commands.Result.Cancel,
            GetResult.Nothing => Rhino.Commands.Result.Nothing,
            GetResult.NoResult => Rhino.Commands.Result.Failure,
            _ => Rhino.Commands.Result.Success
        };
        public virtual void Dispose() { }

        /// <summary>The prompt as Rhino shows it: text ( Option=Value ... ).</summary>
        protected string PromptLine(string extra = null)
        {
            string text = prompt + extra;
            return options.Count == 0 ? text : $"{text} ( {string.Join(" ", options.Select(o => o.Describe()))} )";
        }

        /// <summary>
        /// Reads one answer. Options, Enter and Esc are handled here; any other token goes to
        /// interpret, which returns the result it stands for, or null when the token does not answer the prompt.
        /// </summary>
        protected GetResult Ask(Func<string, GetResult?> interpret, string promptExtra = null)
        {
            chosen = null;
            while (true)
            {
                string token = Host.Next(PromptLine(promptExtra));
                if (token == null) return result = GetResult.Cancel;
                if (Host.IsEnter(token))
                {
                    var r = interpret(token);
                    if (r.HasValue) return result = r.Value;
                    if (acceptNothing) return result = GetResult.Nothing;
                    continue;
                }
                if (TryOption(token, out bool cancelled)) return result = cancelled ? GetResult.Cancel : GetResult.Option;
                var answer = interpret(token);
                if (answer.HasValue) return result = answer.Value;
                RhinoApp.WriteLine($"Unknown input: {token}");
            }
        }

        protected bool TryOption(string token, out bool cancelled)
        {
            cancelled = false;
            string name = Host.SplitOption(token, out string value);
            var matches = options.Where(o => o.EnglishName.Equals(name, StringComparison.OrdinalIgnoreCase)).ToList();
            if (matches.Count == 0) matches = options.Where(o => Host.MatchesName(name, o.EnglishName)).ToList();
            if (matches.Count != 1) return false;
            var option = matches[0];
            if (option.Toggle != null)
            {
                if (value == null) option.Toggle.CurrentValue = !option.Toggle.CurrentValue;
                else if (!TryToggleValue(option.Toggle, value)) { RhinoApp.WriteLine($"Unknown value: {value}"); return TryAgain(option, out cancelled); }
            }
            else if (option.Double != null || option.Integer != null)
            {
                value ??= Host.Next($"{option.EnglishName} <{option.Describe().Substring(option.EnglishName.Length + 1)}>");
                if (value == null) { cancelled = true; return true; }
                if (!SetValue(option, value)) { RhinoApp.WriteLine($"Invalid value: {value}"); return TryAgain(option, out cancelled); }
            }
            chosen = option;
            return true;
        }

        bool TryAgain(CommandLineOption option, out bool cancelled)
        {
            cancelled = false;
            chosen = option;
            return true;
        }

        static bool TryToggleValue(OptionToggle toggle, string value)
        {
            if (value.Equals(toggle.OnValue, StringComparison.OrdinalIgnoreCase) || value.Equals("true", StringComparison.OrdinalIgnoreCase)) { toggle.CurrentValue = true; return true; }
            if (value.Equals(toggle.OffValue, StringComparison.OrdinalIgnoreCase) || value.Equals("false", StringComparison.OrdinalIgnoreCase)) { toggle.CurrentValue = false; return true; }
            return false;
        }

        static bool SetValue(CommandLineOption option, string value)
        {
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return false;
            if (option.Double != null)
            {
                if (d < option.Double.Lower || d > option.Double.Upper) return false;
                option.Double.CurrentValue = d;
                return true;
            }
            if (d != Math.Floor(d) || d < option.Integer.Lower || d > option.Integer.Upper) return false;
            option.Integer.CurrentValue = (int)d;
            return true;
        }

        /// <summary>Reads a point typed as x,y,z (or x,y).</summary>
        internal static bool TryParsePoint(string token, out Point3d point)
        {
            point = Point3d.Unset;
            var parts = token.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;
            var v = new double[3];
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])) return false;
            point = new Point3d(v[0], v[1], v[2]);
            return true;
        }
    }

    public class GetOption : GetBaseClass
    {
        public GetResult Get() => Ask(_ => null);
    }

    public class GetString : GetBaseClass
    {
        string text;
        public GetResult Get() => Ask(t => { text = t; return Host.IsEnter(t) ? (GetResult?)null : GetResult.String; });
        public string StringResult() => text;
    }

    public class GetPointMouseEventArgs : EventArgs
    {
        internal GetPointMouseEventArgs(RhinoViewport viewport, Point3d point) { Viewport = viewport; Point = point; }
        public RhinoViewport Viewport { get; }
        public Point3d Point { get; }
    }

    public class GetPointDrawEventArgs : DrawEventArgs
    {
        internal GetPointDrawEventArgs(RhinoViewport viewport) : base(viewport) { }
    }

    /// <summary>Takes a point typed as x,y,z. Before the pick, the mouse is moved there: MouseMove and DynamicDraw are raised.</summary>
    public class GetPoint : GetBaseClass
    {
        Point3d point = Point3d.Unset;
        Plane? constraint;

        public event EventHandler<GetPointMouseEventArgs> MouseMove;
        public event EventHandler<GetPointDrawEventArgs> DynamicDraw;

        public void SetBasePoint(Point3d basePoint, bool showDistanceInStatusBar) { }
        public bool Constrain(Plane plane, bool allowElevator) { constraint = plane; return plane.IsValid; }
        public Point3d Point() => point;

        public GetResult Get() => Ask(token =>
        {
            if (!TryParsePoint(token, out var p)) return null;
            if (constraint.HasValue) p = constraint.Value.ClosestPoint(p);
            var viewport = RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport;
            MouseMove?.Invoke(this, new GetPointMouseEventArgs(viewport, p));
            DynamicDraw?.Invoke(this, new GetPointDrawEventArgs(viewport));
            point = p;
            return GetResult.Point;
        });
    }

    /// <summary>Takes objects named by id (or a unique start of it, or the object's name); id/n picks part n of a block instance.</summary>
    public class GetObject : GetBaseClass
    {
        readonly List<ObjRef> picked = new List<ObjRef>();
        GetObjectGeometryFilter customFilter;
        bool preSelect = true;

        public ObjectType GeometryFilter { get; set; } = ObjectType.AnyObject;
        public bool GroupSelect { get; set; }
        public bool SubObjectSelect { get; set; } = true;
        public bool ReferenceObjectSelect { get; set; } = true;
        public int ObjectCount => picked.Count;

        public void EnablePreSelect(bool enable, bool ignoreUnacceptablePreselectedObjects) { preSelect = enable; }
        public void SetCustomGeometryFilter(GetObjectGeometryFilter filter) { customFilter = filter; }
        public ObjRef Object(int index) => index >= 0 && index < picked.Count ? picked[index] : null;
        public ObjRef[] Objects() => picked.ToArray();

        bool Accepts(RhinoObject o, ComponentIndex part) =>
            o != null && o.IsSelectable && (o.ObjectType & GeometryFilter) != 0 &&
            (customFilter == null || customFilter(o, o.Geometry, part));

        public GetResult Get() => GetMultiple(1, 1);

        /// <summary>Picks between min and max objects (max 0: any number, ended by Enter).</summary>
        public GetResult GetMultiple(int minimumNumber, int maximumNumber)
        {
            var doc = RhinoDoc.ActiveDoc;
            if (preSelect && picked.Count == 0)
            {
                var pre = doc.Objects.GetSelectedObjects(false, false).Where(o => Accepts(o, ComponentIndex.Unset)).ToList();
                if (pre.Count > 0 && pre.Count >= minimumNumber && (maximumNumber <= 0 || pre.Count <= maximumNumber))
                {
                    picked.AddRange(pre.Select(o => new ObjRef(o)));
                    return result = GetResult.Object;
                }
            }
            while (true)
            {
                string extra = maximumNumber == 1 ? null : picked.Count > 0 ? $". Press Enter when done ({picked.Count} picked)" : null;
                bool done = false;
                var r = Ask(token =>
                {
                    if (Host.IsEnter(token))
                    {
                        done = true;
                        return picked.Count >= Math.Max(1, minimumNumber) ? GetResult.Object : picked.Count == 0 && !acceptsNothing ? GetResult.Cancel : (GetResult?)null;
                    }
                    var found = Find(doc, token, out var part);
                    if (found == null) return null;
                    if (!Accepts(found, part)) { RhinoApp.WriteLine($"{token} cannot be picked here."); return GetResult.Miss; }
                    Pick(doc, found, part);
                    return GetResult.Object;
                }, extra);
                if (r == GetResult.Miss || (r == GetResult.Object && !done && maximumNumber != 1 && (maximumNumber <= 0 || picked.Count < maximumNumber))) continue;
                return r;
            }
        }

        void Pick(RhinoDoc doc, RhinoObject o, ComponentIndex part)
        {
            var members = GroupSelect && o.GetGroupList() != null
                ? o.GetGroupList().SelectMany(g => doc.Groups.GroupMembers(g)).Distinct().Where(m => Accepts(m, ComponentIndex.Unset)).ToList()
                : new List<RhinoObject> { o };
            foreach (var m in members)
            {
                if (picked.Any(p => p.ObjectId == m.Id && p.GeometryComponentIndex.Index == part.Index)) continue;
                var objref = part.ComponentIndexType == ComponentIndexType.InstanceDefinitionPart ? new ObjRef(m, part) : new ObjRef(m);
                picked.Add(objref);
                doc.Objects.Select(objref, true, true);
            }
        }

        /// <summary>The object a token names: its id, a unique start of its id, or its name; "id/n" names part n of an instance.</summary>
        internal RhinoObject Find(RhinoDoc doc, string token, out ComponentIndex part)
        {
            part = ComponentIndex.Unset;
            int slash = token.LastIndexOf('/');
            if (slash > 0 && SubObjectSelect && int.TryParse(token.Substring(slash + 1), out int index))
            {
                var owner = Host.FindObject(doc, token.Substring(0, slash)) as InstanceObject;
                if (owner == null || index < 0 || index >= (owner.InstanceDefinition?.ObjectCount ?? 0)) return null;
                part = new ComponentIndex(ComponentIndexType.InstanceDefinitionPart, index);
                return owner;
            }
            return Host.FindObject(doc, token);
        }
    }
}
