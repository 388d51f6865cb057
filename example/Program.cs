// The start: loads the built plug-in assembly into the stand-in host, as Rhino would, then runs the lines
// typed on standard input (or the script file given as argument) and prints what the host and the plug-in write.
// As Rhino's start arguments: a document file is opened (its commands then come from standard input), and a switch
// (a `/` argument that names no file) is skipped.
using System;
using System.IO;
using Rhino.Runtime;

static class Program
{
    static int Main(string[] args)
    {
        var plugIn = Host.LoadPlugIn(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AlnoNor.dll"));
        Console.WriteLine($"Loaded {plugIn?.Name ?? "AlnoNor (no plug-in class)"}; type a command name, or List.");
        string script = null;
        foreach (var arg in args)
            if (Host.IsDocument(arg)) Host.RunScript($"Open \"{arg}\"");
            else if (!arg.StartsWith("/", StringComparison.Ordinal) || File.Exists(arg)) script = arg;
        Host.Reader = script != null ? File.OpenText(script) : Console.In;
        Host.Interactive = script == null && !Console.IsInputRedirected;
        Host.Run();
        return 0;
    }
}
