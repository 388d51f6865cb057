using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlnoNor.Tests
{
    /// <summary>Loads the plug-in into the stand-in host once; each test starts with a new document.</summary>
    static class TestHost
    {
        static bool loaded;

        /// <summary>A folder of this test run, for files the tests and the plug-in write (its settings file and Desktop too).</summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "alnonor-tests-" + System.Guid.NewGuid().ToString("N"));

        /// <summary>What the usage server stand-in answers: a newer version, a message and a link.</summary>
        public const string LatestVersion = "2099.01.01.0000", ServerMessage = "Hello", ServerUrl = "https://example.com/news";

        static TestHost()
        {
            Directory.CreateDirectory(Folder);
            System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Path.Combine(Folder, "Desktop"));
            System.Environment.SetEnvironmentVariable("ALNONOR_USAGE_HOST", "localhost");
            var server = Assembly.Load("UsageServer");
            var thread = new Thread(() => server.EntryPoint.Invoke(null, new object[] { new[] { "LatestVersion=" + LatestVersion, "Message=" + ServerMessage, "Url=" + ServerUrl } })) { IsBackground = true };
            thread.Start();
            Thread.Sleep(300);
        }

        public static RhinoDoc NewDoc()
        {
            if (!loaded)
            {
                Host.LoadPlugIn(typeof(Utils.GeometryUtil).Assembly.Location);
                loaded = true;
            }
            Host.ClearInput();
            Host.Reader = null;
            return Host.NewDocument();
        }

        /// <summary>Runs typed lines (commands and their answers) and returns what was written.</summary>
        public static string Run(string script)
        {
            var output = new StringWriter();
            RhinoApp.CommandLineOut = output;
            try { Host.RunScript(script); }
            finally { RhinoApp.CommandLineOut = null; }
            return output.ToString();
        }

        /// <summary>Feeds answers, runs the code that asks for them, and returns what was written.</summary>
        public static string Answer(string answers, System.Action prompts)
        {
            var output = new StringWriter();
            RhinoApp.CommandLineOut = output;
            try { Host.Feed(answers); prompts(); }
            finally { RhinoApp.CommandLineOut = null; Host.ClearInput(); }
            return output.ToString();
        }

        /// <summary>Starts the example, a second program with the plug-in, in this run's folder; its input and output redirected.</summary>
        public static Process Example(string arguments = "") =>
            Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example.exe")}\" {arguments}")
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = Folder });

        /// <summary>The 8-digit ids of the objects and instances the host commands reported as added.</summary>
        public static string[] Added(string output) =>
            Regex.Matches(output, @"[Aa]dded (?:instance )?([0-9a-f]{8})").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();

        public static string Id(RhinoObject o) => o.Id.ToString().Substring(0, 8);

        public static RhinoObject Obj(RhinoDoc doc, string id) => doc.Objects.First(o => o.Id.ToString().StartsWith(id));

        public static string P(Point3d p) => FormattableString.Invariant($"{Math.Round(p.X, 6)},{Math.Round(p.Y, 6)},{Math.Round(p.Z, 6)}");

        public static string Box(RhinoObject o) { var b = o.Geometry.GetBoundingBox(true); return P(b.Min) + " to " + P(b.Max); }

        public static string[] Selected(RhinoDoc doc) => doc.Objects.Where(o => o.IsSelected(false) > 0).Select(Id).ToArray();
    }
}
