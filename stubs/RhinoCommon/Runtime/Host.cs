// Stand-in for the host (Rhino itself), not part of RhinoCommon's API: it loads a plug-in assembly,
// keeps the registered commands and feeds typed input to commands and prompts, as Rhino's command line does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Rhino.Commands;
using Rhino.PlugIns;

namespace Rhino.Runtime
{
    public static class Host
    {
        static readonly LinkedList<string> tokens = new LinkedList<string>();
        static readonly Dictionary<string, Command> commands = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);
        static readonly List<PlugIn> plugIns = new List<PlugIn>();
        static readonly System.Collections.Concurrent.ConcurrentQueue<Action> posted = new System.Collections.Concurrent.ConcurrentQueue<Action>();

        /// <summary>Registers the host's own commands (the classes of namespace Rhino.Runtime.HostCommands).</summary>
        static Host()
        {
            foreach (var t in typeof(Host).Assembly.GetTypes().Where(t => t.Namespace == "Rhino.Runtime.HostCommands" && typeof(Command).IsAssignableFrom(t) && !t.IsAbstract))
                RegisterCommand((Command)Activator.CreateInstance(t, true));
        }

        /// <summary>Queues an action for the host's thread: it runs before the next input is read.</summary>
        public static void Post(Action action) => posted.Enqueue(action);

        /// <summary>Runs the actions that other threads posted.</summary>
        public static void Pump()
        {
            while (posted.TryDequeue(out var action)) action();
        }

        /// <summary>Where more input lines come from when the typed tokens run out (null: none).</summary>
        public static TextReader Reader { get; set; }

        /// <summary>Prompts are printed before a line is read from <see cref="Reader"/> (interactive use).</summary>
        public static bool Interactive { get; set; }

        public static IReadOnlyList<PlugIn> PlugIns => plugIns;

        public static IEnumerable<Command> Commands => commands.Values.Distinct();

        /// <summary>Creates the assembly's PlugIn subclass and its commands, then calls its load hook.</summary>
        public static PlugIn LoadPlugIn(string assemblyPath) => LoadPlugIn(Assembly.LoadFrom(assemblyPath));

        public static PlugIn LoadPlugIn(Assembly assembly)
        {
            var types = assembly.GetExportedTypes();
            var plugInType = types.FirstOrDefault(t => typeof(PlugIn).IsAssignableFrom(t) && !t.IsAbstract);
            PlugIn plugIn = plugInType == null ? null : (PlugIn)Activator.CreateInstance(plugInType);
            foreach (var t in types.Where(t => typeof(Command).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
                RegisterCommand((Command)Activator.CreateInstance(t), plugIn);
            if (plugIn != null)
            {
                plugIns.Add(plugIn);
                string message = "";
                var code = plugIn.CallOnLoad(ref message);
                if (code != LoadReturnCode.Success)
                    RhinoApp.WriteLine($"Plug-in {plugIn.Name} failed to load: {message}");
            }
            return plugIn;
        }

        public static void RegisterCommand(Command command, PlugIn owner = null)
        {
            command.PlugIn = owner;
            commands[command.EnglishName] = command;
        }

        public static Command FindCommand(string name)
        {
            name = name.TrimStart('_', '-', '!', ' ');
            return commands.TryGetValue(name, out var c) ? c : null;
        }

        /// <summary>Splits a line into tokens: blanks separate, double quotes group ("a b" or Name="a b").</summary>
        public static List<string> Tokenize(string line)
        {
            var result = new List<string>();
            var current = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line)
            {
                if (c == '"') { quoted = !quoted; any = true; continue; }
                if (!quoted && char.IsWhiteSpace(c))
                {
                    if (any) result.Add(current.ToString());
                    current.Clear(); any = false;
                    continue;
                }
                current.Append(c); any = true;
            }
            if (any) result.Add(current.ToString());
            return result;
        }

        /// <summary>Adds the tokens of a text (one or more lines) after the pending input.</summary>
        public static void Feed(string text)
        {
            foreach (var line in SplitLines(text))
                AddLine(line, atEnd: true);
        }

        static IEnumerable<string> SplitLines(string text) => text.Replace("\r", "").Split('\n');

        static bool AddLine(string line, bool atEnd)
        {
            string trimmed = line.Trim();
            if (trimmed.StartsWith("#", StringComparison.Ordinal) || trimmed.StartsWith("//", StringComparison.Ordinal))
                return false;
            var lineTokens = Tokenize(line);
            if (atEnd) foreach (var t in lineTokens) tokens.AddLast(t);
            else for (int i = lineTokens.Count - 1; i >= 0; i--) tokens.AddFirst(lineTokens[i]);
            return true;
        }

        /// <summary>Reads one more line from the reader; an empty line stands for Enter where a prompt waits.</summary>
        static bool ReadMore(bool promptWaiting)
        {
            while (Reader != null)
            {
                string line = Reader.ReadLine();
                if (line == null) { Reader = null; return false; }
                if (!AddLine(line, atEnd: true)) continue;
                if (tokens.Count > 0) return true;
                if (promptWaiting) { tokens.AddLast("Enter"); return true; }
            }
            return false;
        }

        /// <summary>The next token without taking it; null when the input has run out.</summary>
        public static string Peek(string prompt = null)
        {
            Pump();
            if (tokens.Count == 0)
            {
                if (Interactive && Reader != null && prompt != null) { RhinoApp.Write(prompt + ": "); RhinoApp.CommandLineOut.Flush(); shown = true; }
                if (!ReadMore(prompt != null)) return null;
            }
            return tokens.First.Value;
        }

        static bool shown;

        /// <summary>
        /// Takes the answer to a prompt: the next token, echoed after the prompt. Null when the input has run out
        /// or the answer is Esc: both end the prompt as Esc would, and raise RhinoApp.EscapeKeyPressed.
        /// </summary>
        public static string Next(string prompt) => Next(prompt, true);

        /// <summary>As Next; a dialog's prompt passes escapeKey false: Esc there only closes the dialog.</summary>
        internal static string Next(string prompt, bool escapeKey)
        {
            shown = false;
            string token = Peek(prompt ?? "");
            if (token != null) tokens.RemoveFirst();
            if (!shown) RhinoApp.WriteLine($"{prompt}: {token ?? "Esc"}");
            if (token == null || IsEsc(token))
            {
                if (escapeKey) RhinoApp.RaiseEscapeKeyPressed();
                return null;
            }
            return token;
        }

        /// <summary>Puts a token back in front of the input.</summary>
        public static void PushBack(string token) => tokens.AddFirst(token);

        public static bool IsEnter(string token) => token != null && token.Equals("Enter", StringComparison.OrdinalIgnoreCase);
        public static bool IsEsc(string token) => token != null && token.Equals("Esc", StringComparison.OrdinalIgnoreCase);

        /// <summary>Splits "Name=Value" into its parts; value is null when there is no '='.</summary>
        public static string SplitOption(string token, out string value)
        {
            int eq = token.IndexOf('=');
            value = eq < 0 ? null : token.Substring(eq + 1);
            return eq < 0 ? token : token.Substring(0, eq);
        }

        /// <summary>True when the token names the option: the whole name, or a unique start of it as Rhino allows.</summary>
        public static bool MatchesName(string token, string name) =>
            name != null && token.Length > 0 && name.StartsWith(token, StringComparison.OrdinalIgnoreCase);

        /// <summary>The document object a token names: its id, a unique start of its id (4 characters or more), or its name.</summary>
        public static DocObjects.RhinoObject FindObject(RhinoDoc doc, string token)
        {
            if (Guid.TryParse(token, out var id)) return doc.Objects.FindId(id);
            var all = doc.Objects.AllObjects().ToList();
            if (token.Length >= 4)
            {
                var byId = all.Where(o => o.Id.ToString().StartsWith(token, StringComparison.OrdinalIgnoreCase)).ToList();
                if (byId.Count == 1) return byId[0];
            }
            var byName = all.Where(o => string.Equals(o.Attributes.Name, token, StringComparison.OrdinalIgnoreCase)).ToList();
            return byName.Count == 1 ? byName[0] : null;
        }

        /// <summary>Runs the commands typed on the reader (or already fed), until the input runs out.</summary>
        public static void Run()
        {
            while (true)
            {
                Pump();
                if (tokens.Count == 0)
                {
                    if (Interactive && Reader != null) { RhinoApp.Write("Command: "); RhinoApp.CommandLineOut.Flush(); }
                    if (!ReadMore(false)) return;
                }
                string name = tokens.First.Value;
                tokens.RemoveFirst();
                if (IsEsc(name)) RhinoApp.RaiseEscapeKeyPressed();
                if (IsEnter(name) || IsEsc(name)) continue;
                if (!Interactive) RhinoApp.WriteLine("Command: " + name);
                var command = FindCommand(name);
                if (command == null) RhinoApp.WriteLine($"Unknown command: {name}");
                else RunCommand(command, RhinoDoc.ActiveDoc);
            }
        }

        /// <summary>Runs a script: its tokens are fed, then the commands run until the input runs out.</summary>
        public static void RunScript(string script)
        {
            Feed(script);
            Run();
        }

        /// <summary>Closes the active document (raising CloseDocument) and starts a new, empty one, as Rhino's New does.</summary>
        public static RhinoDoc NewDocument()
        {
            RhinoDoc.ActiveDoc.OnClose();
            return RhinoDoc.ActiveDoc = new RhinoDoc();
        }

        /// <summary>True when the file is a document file of the stand-in (as Save writes it).</summary>
        public static bool IsDocument(string path) => FileIO.DocumentFile.IsDocument(path);

        /// <summary>Drops the pending input (tokens typed ahead of the prompts).</summary>
        public static void ClearInput() { tokens.Clear(); }

        static int depth;

        public static bool InCommand => depth > 0;

        /// <summary>Runs a command as Rhino does: in its own undo record unless NotUndoable, then RhinoApp.Idle.</summary>
        public static Result RunCommand(Command command, RhinoDoc doc)
        {
            depth++;
            Result result;
            uint record = 0;
            try
            {
                if (!command.HasStyle(Style.NotUndoable) && !doc.UndoRecordingIsActive)
                    record = doc.BeginCommandUndoRecord(command);
                result = command.Run(doc);
            }
            catch (Exception e)
            {
                RhinoApp.WriteLine($"{command.EnglishName} failed: {e.GetType().Name}: {e.Message}");
                RhinoApp.WriteLine(e.StackTrace);
                result = Result.Failure;
            }
            finally
            {
                if (record != 0) doc.EndUndoRecord(record);
                depth--;
            }
            if (depth == 0) RhinoApp.RaiseIdle();
            return result;
        }
    }
}
