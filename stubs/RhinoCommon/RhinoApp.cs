// Stand-in for the host's API (RhinoCommon): RhinoApp, the command line and the application events.
using System;
using System.IO;
using Rhino.Runtime;

namespace Rhino
{
    public static class RhinoApp
    {
        static TextWriter output = Console.Out;

        /// <summary>The command-line history window; the stand-in writes it to standard output.</summary>
        public static TextWriter CommandLineOut
        {
            get => output;
            set => output = value ?? Console.Out;
        }

        public static Version Version { get; } = new Version(8, 24, 25281, 15001);

        public static event EventHandler EscapeKeyPressed;
        public static event EventHandler Idle;

        public static void Write(string message) => output.Write(message);
        public static void WriteLine(string message) => output.WriteLine(message);
        public static void WriteLine(string format, object arg0) => output.WriteLine(string.Format(format, arg0));

        /// <summary>Runs a command by its English name (a leading '_' or '-' is ignored).</summary>
        public static bool ExecuteCommand(RhinoDoc document, string commandName)
        {
            var command = Host.FindCommand(commandName);
            if (command == null)
            {
                WriteLine($"Unknown command: {commandName}");
                return false;
            }
            return Host.RunCommand(command, document ?? RhinoDoc.ActiveDoc) == Commands.Result.Success;
        }

        internal static void RaiseEscapeKeyPressed() => EscapeKeyPressed?.Invoke(null, EventArgs.Empty);

        internal static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);
    }
}
