// The start: loads the built plug-in assembly into the stand-in host, as Rhino would, then runs the lines
// typed on standard input (or the script file given as argument) and prints what the host and the plug-in write.
using System;
using System.IO;
using Rhino.Runtime;

static class Program
{
    static int Main(string[] args)
    {
        var plugIn = Host.LoadPlugIn(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AlnoNor.dll"));
        Console.WriteLine($"Loaded {plugIn?.Name ?? "AlnoNor (no plug-in class)"}; type a command name, or List.");
        Host.Reader = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        Host.Interactive = args.Length == 0 && !Console.IsInputRedirected;
        Host.Run();
        return 0;
    }
}
