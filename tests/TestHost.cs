using System.IO;
using System.Reflection;
using System.Threading;
using Rhino;
using Rhino.Runtime;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlnoNor.Tests
{
    /// <summary>Loads the plug-in into the stand-in host once; each test starts with a new document.</summary>
    static class TestHost
    {
        static bool loaded;

        /// <summary>A folder of this test run, for files the tests and the plug-in write (its settings file too).</summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "alnonor-tests-" + System.Guid.NewGuid().ToString("N"));

        /// <summary>What the usage server stand-in answers: a newer version, a message and a link.</summary>
        public const string LatestVersion = "2099.01.01.0000", ServerMessage = "Hello", ServerUrl = "https://example.com/news";

        static TestHost()
        {
            Directory.CreateDirectory(Folder);
            System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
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
    }
}
