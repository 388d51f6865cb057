using System.IO;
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
