namespace 뵊
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using Rhino;
    using Rhino.UI;

    internal class 봉
    {
        static readonly Dictionary<봁, string> labels = new Dictionary<봁, string>
        {
            { 봁.뵊, a.bl.봎() },
            { 봁.봕, a.bl.뵀() },
            { 봁.봚, a.bl.볧() },
            { 봁.뵆, a.bl.봢() },
            { 봁.봪, a.bl.볱() },
            { 봁.뵈, a.bl.봏() },
            { 봁.볽, a.bl.볹() },
            { 봁.본, a.bl.봣() },
            { 봁.볺, a.bl.봿() },
            { 봁.뵔, a.bl.봍() },
            { 봁.뵜, a.bl.뵕() },
            { 봁.봁, a.bl.뵖() },
            { 봁.봉, a.bl.뵡() },
            { 봁.봗, a.bl.볻() },
            { 봁.봎, a.bl.뵞() },
            { 봁.뵀, a.bl.봒() },
            { 봁.볱, a.bl.봫() },
            { 봁.봏, a.bl.뵑() },
            { 봁.봣, a.bl.봰() },
            { 봁.봴, a.bl.볶() },
            { 봁.봿, a.bl.뵝() },
            { 봁.봍, a.bl.뵂() },
            { 봁.뵕, a.bl.봸() },
        };
        static readonly Dictionary<봁, string> alternateLabels = new Dictionary<봁, string>
        {
            { 봁.뵊, a.bl.뵠() },
            { 봁.봕, a.bl.볮() },
            { 봁.봚, a.bl.봂() },
            { 봁.뵆, a.bl.봹() },
            { 봁.봪, a.bl.봌() },
            { 봁.뵈, a.bl.봼() },
            { 봁.볽, a.bl.봧() },
            { 봁.본, a.bl.봱() },
            { 봁.볺, a.bl.뵉() },
            { 봁.뵔, a.bl.뵙() },
            { 봁.뵜, a.bl.봐() },
            { 봁.봁, a.bl.뵒() },
            { 봁.봉, a.bl.뵁() },
            { 봁.봗, a.bl.봺() },
            { 봁.봎, a.bl.뵎() },
            { 봁.뵀, a.bl.볬() },
            { 봁.볱, a.bl.볳() },
            { 봁.봏, a.bl.볤() },
            { 봁.봣, a.bl.볲() },
            { 봁.봴, a.bl.봭() },
            { 봁.봿, a.bl.볰() },
            { 봁.봍, a.bl.뵍() },
            { 봁.뵕, a.bl.뵏() },
        };
        const short GER = -2;
        const short LET = -1;
        const short TXT = 1;
        const short TOG = 2;
        static readonly Dictionary<봁, short> has = new Dictionary<봁, short>
        {
            { 봁.뵊, TXT },
            { 봁.봕, TXT },
            { 봁.봚, TOG },
            { 봁.뵆, TOG },
            { 봁.봪, TOG },
            { 봁.뵈, TOG },
            { 봁.볽, TOG },
            { 봁.본, TOG },
            { 봁.봴, TXT },
            { 봁.볺, TOG },
            { 봁.뵔, TOG },
            { 봁.뵜, TOG },
            { 봁.뵣, GER },
            { 봁.볨, GER },
            { 봁.볪, GER },
            { 봁.봁, TOG },
            { 봁.봉, TOG },
            { 봁.볦, LET },
            { 봁.봽, LET },
            { 봁.봗, TOG },
            { 봁.뵀, TOG },
            { 봁.봎, TXT },
            { 봁.볧, LET },
            { 봁.봢, LET },
            { 봁.봏, TOG },
            { 봁.볱, TXT },
            { 봁.볹, LET },
            { 봁.봣, TOG },
            { 봁.봿, TOG },
            { 봁.봍, TOG },
            { 봁.뵕, TXT },
        };
        static string FilePath
        {
            get
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), a.bl.볨(), a.bl.볪(), a.bl.봁());
                if (Rhino.Runtime.HostUtils.RunningOnOSX)
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), a.bl.봉(), a.bl.볦(), a.bl.볨(), a.bl.볪(), a.bl.봁());
                if (!Directory.Exists(folder))
                {
                    try { Directory.CreateDirectory(folder); }
                    catch { return a.bl.뵊(); }
                }
                var file = Path.Combine(folder, a.bl.봽());
                if (!File.Exists(file))
                {
                    try { File.WriteAllText(file, a.bl.뵊(), System.Text.Encoding.UTF8); }
                    catch { return a.bl.뵊(); }
                }
                return file;
            }
        }
        static bool reload = true;
        static bool warn = true;
        static readonly bool[] values = CreateDefaults();
        static void ReportError(string path)
        {
            if (warn)
            {
                warn = false;
                Dialogs.ShowMessage(볱.볹() + path, 볱.봻());
            }
        }
        static void Load(bool[] target)
        {
            var path = FilePath;
            if (string.IsNullOrEmpty(path)) { ReportError(path); return; }
            try
            {
                var lines = File.ReadAllLines(path, System.Text.Encoding.UTF8);
                for (int i = 0, count = Math.Min(lines.Length, target.Length); i < count; i++)
                    if (lines[i].Contains('_'))
                        target[i] = lines[i].EndsWith(true.ToString());
            }
            catch
            {
                ReportError(path);
            }
        }
        static void Save(bool[] source)
        {
            var path = FilePath;
            if (string.IsNullOrEmpty(path)) { ReportError(path); return; }
            try
            {
                var lines = new string[source.Length];
                for (int i = 0; i < source.Length; i++)
                    lines[i] = string.Format(a.bl.봗(), i, source[i]);
                File.WriteAllLines(path, lines, System.Text.Encoding.UTF8);
            }
            catch
            {
                ReportError(path);
            }
        }
        static bool[] CreateDefaults()
        {
            var defaults = has.Select(entry => false).ToArray();
            foreach (var entry in has)
            {
                var enabled = Math.Abs(entry.Value) == 1;
                defaults[(int)entry.Key] = enabled;
            }
            return defaults;
        }
        public static bool 뵊(봁 option) => Get((int)option);
        static bool IsListed(봁 option) => has[option] > LET;
        private static bool Get(int index)
        {
            if (reload) { reload = false; Load(values); }
            return values[index];
        }
        public static void 뵊(봁 option, bool value, bool save = true) => Set((int)option, value, save);
        private static void Set(int index, bool value, bool save)
        {
            values[index] = value;
            if (save) { reload = true; Save(values); }
        }
        public static void 뵊(bool primary)
        {
            var title = primary ? a.bl.뵔() : a.bl.볺();
            var message = primary ? a.bl.뵣() : a.bl.뵜();
            var options = new List<봁>();
            var states = new List<bool>();
            foreach (var option in Enum.GetValues(typeof(봁)).Cast<봁>())
                if (IsListed(option)) { options.Add(option); states.Add(뵊(option)); }
            var result = Dialogs.ShowCheckListBox(title, message, options.Select(item => primary ? labels[item] : alternateLabels[item]).ToArray(), states);
            if (result != null)
                for (int i = 0; i < result.Length; i++)
                    if (i == result.Length - 1) 뵊(options[i], result[i], true);
                    else 뵊(options[i], result[i], false);
        }
    }
}
