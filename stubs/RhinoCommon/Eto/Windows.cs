// Stand-in for the host's API (Eto.Forms): windows, forms, dialogs, message boxes and the application.
// A shown form or modal dialog prints its title and controls, then takes typed lines: number=value or Name=value
// sets a control, a button's number or text clicks it, Enter returns to the command line (a form stays open)
// and Esc closes it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Eto.Drawing;
using Rhino;
using Rhino.Runtime;

namespace Eto.Forms
{
    public enum WindowStyle { Default, None, Utility }
    public enum DialogResult { None, Ok, Cancel, Yes, No, Abort, Ignore, Retry }
    public enum MessageBoxButtons { OK, OKCancel, YesNo, YesNoCancel }
    public enum MessageBoxType { Information, Warning, Error, Question }
    public enum MessageBoxDefaultButton { Default, OK, No, Cancel, Yes = OK }

    public abstract class Window : Panel
    {
        bool open, interacting;

        public string Title { get; set; }
        public Point Location { get; set; }
        public bool Topmost { get; set; }
        public WindowStyle WindowStyle { get; set; } = WindowStyle.Default;
        public Size MinimumSize { get; set; }
        public bool Resizable { get; set; } = true;
        public bool ShowInTaskbar { get; set; } = true;

        public event EventHandler<CancelEventArgs> Closing;
        public event EventHandler<EventArgs> Closed;

        protected virtual void OnClosing(CancelEventArgs e) => Closing?.Invoke(this, e);
        protected virtual void OnClosed(EventArgs e) => Closed?.Invoke(this, e);

        string Header
        {
            get
            {
                string kind = this is Dialog ? "Dialog" : this is Form ? "Form" : "Window";
                return string.IsNullOrEmpty(Title) ? kind : $"{kind} '{Title}'";
            }
        }

        /// <summary>Closes the window unless a Closing handler cancels; a closed form is disposed.</summary>
        public void Close()
        {
            if (!open) return;
            var e = new CancelEventArgs();
            OnClosing(e);
            if (e.Cancel) { RhinoApp.WriteLine($"{Header} stays open."); return; }
            open = false;
            RhinoApp.WriteLine($"{Header} closed.");
            OnClosed(EventArgs.Empty);
            if (this is Form) Dispose();
        }

        /// <summary>Shows the open window again: it prints itself and takes input.</summary>
        public void BringToFront()
        {
            if (open) Present();
        }

        protected override void Dispose(bool disposing)
        {
            open = false;
            base.Dispose(disposing);
        }

        internal void Open() { open = true; }

        /// <summary>
        /// A modeless window takes its input once the running command has ended (RhinoApp.Idle), as the
        /// real one is used after the command that showed it; outside a command it takes it at once.
        /// </summary>
        internal void Present()
        {
            if (!Host.InCommand) { Interact(modal: false); return; }
            RhinoApp.Idle -= OnIdle;
            RhinoApp.Idle += OnIdle;
        }

        void OnIdle(object sender, EventArgs e)
        {
            RhinoApp.Idle -= OnIdle;
            if (open) Interact(modal: false);
        }

        /// <summary>Prints the window, then takes typed lines until Enter (modeless only) or until it is closed.</summary>
        internal void Interact(bool modal)
        {
            if (interacting) return;
            interacting = true;
            try
            {
                Print();
                string prompt = $"{Header} (number=value, Name=value, button{(modal ? "" : ", Enter")}, Esc)";
                while (open)
                {
                    Host.Pump();
                    if (!open) break;
                    string token = Host.Next(prompt, false);
                    if (!open)
                    {
                        if (token != null) Host.PushBack(token);
                        break;
                    }
                    if (token == null)
                    {
                        bool inputEnded = Host.Reader == null && Host.Peek() == null;
                        Close();
                        if (open && inputEnded && !modal) return;
                        if (open && modal && (inputEnded || !HasInputs)) WaitUntilClosed();
                    }
                    else if (Host.IsEnter(token))
                    {
                        if (!modal) return;
                        Close();
                        if (open && !HasInputs) WaitUntilClosed();
                    }
                    else Apply(token);
                }
            }
            finally { interacting = false; }
        }

        bool HasInputs => Controls().Any(c => c.Number > 0);

        /// <summary>
        /// The modal window refused to close, and the input has run out or it has nothing to set: only an action
        /// posted to the host's thread (Application.AsyncInvoke) can close it now.
        /// </summary>
        void WaitUntilClosed()
        {
            RhinoApp.WriteLine($"{Header} waits until it closes.");
            while (open)
            {
                Host.Pump();
                if (open) Thread.Sleep(20);
            }
        }

        /// <summary>The controls in layout order, each with its number (0: not interactive).</summary>
        List<(Control Control, int Number)> Controls()
        {
            var list = new List<(Control, int)>();
            int number = 0;
            void Visit(Control c)
            {
                list.Add((c, c.IsInput ? ++number : 0));
                foreach (var child in c.Children) Visit(child);
            }
            if (Content != null) Visit(Content);
            return list;
        }

        static string Show(Control control, int number)
        {
            string text = control.Describe();
            if (text == null) return null;
            string prefix = number > 0 ? $"[{number}] " : "";
            return "  " + prefix + text.Replace("\r", "").Replace("\n", Environment.NewLine + "  " + new string(' ', prefix.Length));
        }

        void Print()
        {
            RhinoApp.WriteLine(Header + ":");
            foreach (var (control, number) in Controls())
            {
                string line = Show(control, number);
                if (line != null) RhinoApp.WriteLine(line);
            }
        }

        static string Squash(string name) => name == null ? null : Regex.Replace(name, @"\s", "");

        /// <summary>Sets or clicks the control the token names, then prints every control whose text changed.</summary>
        void Apply(string token)
        {
            string name = Host.SplitOption(token, out string value);
            var controls = Controls();
            var inputs = controls.Where(c => c.Number > 0).ToList();
            Control target;
            if (int.TryParse(name, out int n)) target = inputs.FirstOrDefault(c => c.Number == n).Control;
            else
            {
                string key = Squash(name);
                var exact = inputs.Where(c => string.Equals(Squash(c.Control.InputName), key, StringComparison.OrdinalIgnoreCase)).ToList();
                var start = inputs.Where(c => Host.MatchesName(key, Squash(c.Control.InputName))).ToList();
                target = exact.Count == 1 ? exact[0].Control : exact.Count == 0 && start.Count == 1 ? start[0].Control : null;
            }
            if (target == null) { RhinoApp.WriteLine($"Unknown input: {token}"); return; }
            var before = controls.ToDictionary(c => c.Control, c => Show(c.Control, c.Number));
            string error = target.Take(value);
            if (error != null) { RhinoApp.WriteLine(error); return; }
            if (!open) return;
            foreach (var (control, number) in Controls())
            {
                string now = Show(control, number);
                if (now != null && (!before.TryGetValue(control, out string old) || old != now)) RhinoApp.WriteLine(now);
            }
        }
    }

    public class Form : Window
    {
        /// <summary>Shows the form: it prints itself and takes input after the running command (see Window.Present).</summary>
        public void Show()
        {
            if (IsDisposed) throw new ObjectDisposedException(GetType().Name);
            Open();
            Present();
        }
    }

    public class Dialog : Window
    {
        /// <summary>Shows the dialog and takes typed input until it is closed.</summary>
        public void ShowModal(Control owner)
        {
            if (IsDisposed) throw new ObjectDisposedException(GetType().Name);
            Open();
            Interact(modal: true);
        }
    }

    public class Application
    {
        public static Application Instance { get; } = new Application();

        /// <summary>Runs the action on the host's thread, before the next input is read.</summary>
        public void AsyncInvoke(Action action) => Host.Post(action);
    }

    public static class MessageBox
    {
        public static DialogResult Show(string text) =>
            Show(text, null, MessageBoxButtons.OK, MessageBoxType.Information, MessageBoxDefaultButton.Default);

        /// <summary>Prints the message; with more than an OK button it takes the answer (Enter: the default button; Esc: Cancel or No).</summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxType type, MessageBoxDefaultButton defaultButton)
        {
            RhinoApp.WriteLine(string.IsNullOrEmpty(caption) ? text : $"{caption}: {text}");
            var answers = buttons switch
            {
                MessageBoxButtons.OKCancel => new[] { DialogResult.Ok, DialogResult.Cancel },
                MessageBoxButtons.YesNo => new[] { DialogResult.Yes, DialogResult.No },
                MessageBoxButtons.YesNoCancel => new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel },
                _ => new[] { DialogResult.Ok }
            };
            if (answers.Length == 1) return DialogResult.Ok;
            var wanted = defaultButton switch
            {
                MessageBoxDefaultButton.No => DialogResult.No,
                MessageBoxDefaultButton.Cancel => DialogResult.Cancel,
                _ => answers[0]
            };
            int enter = Math.Max(0, Array.IndexOf(answers, wanted));
            var names = answers.Select(a => a == DialogResult.Ok ? "OK" : a.ToString()).ToArray();
            return answers[Rhino.UI.Dialogs.AskButton(names, enter, answers.Length - 1)];
        }
    }

    /// <summary>Takes a folder path typed as a token (Enter keeps Directory; Esc cancels).</summary>
    public class SelectFolderDialog
    {
        public string Title { get; set; }
        public string Directory { get; set; }

        public DialogResult ShowDialog(Control parent)
        {
            while (true)
            {
                string token = Host.Next($"{(string.IsNullOrEmpty(Title) ? "Select folder" : Title)} (folder path)", false);
                if (token == null) return DialogResult.Cancel;
                if (Host.IsEnter(token))
                {
                    if (!string.IsNullOrEmpty(Directory) && System.IO.Directory.Exists(Directory)) return DialogResult.Ok;
                    RhinoApp.WriteLine("No folder chosen.");
                    continue;
                }
                string path;
                try { path = System.IO.Path.GetFullPath(token); }
                catch (Exception e) when (e is ArgumentException || e is NotSupportedException || e is System.IO.PathTooLongException)
                {
                    RhinoApp.WriteLine($"Not a folder path: {token}");
                    continue;
                }
                if (System.IO.Directory.Exists(path)) { Directory = path; return DialogResult.Ok; }
                RhinoApp.WriteLine($"Folder not found: {path}");
            }
        }
    }
}
