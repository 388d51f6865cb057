using Rhino.DocObjects;
using System;
using System.Diagnostics;
using System.IO;

namespace AlnoNor;

internal class SourceArchiveEditor
{
    /// <summary>
    /// Checking of block definition is originally from a external block definition file
    /// </summary>
    public static bool TryOpenSourceArchive(
        InstanceDefinition? idef, out bool shouldStop, out string reason)
    {
        shouldStop = false;
        var path = idef?.SourceArchive;

        //no source file path
        if (IsBlockFile(path) == false)
        {
            reason = Messages.BlockNotLinked();
            return false;
        }

        //file path doesn't exists / is read only
        var fileInfo = new FileInfo(path);
        if (fileInfo.Exists == false || fileInfo.IsReadOnly == true)
        {
            reason = Messages.LinkedFileMissingOrReadOnly();
            return false;
        }

        //file path has been updated
        var currModified = File.GetLastWriteTime(path);
        var opened = OpenInNewRhino(path, out reason);
        var finalModified = File.GetLastWriteTime(path);
        if (finalModified.Ticks > currModified.Ticks)
            shouldStop = true;

        return opened;
    }

    private static bool IsBlockFile(string? path)
    {
        if(string.IsNullOrEmpty(path))
            return false;
        return Path.GetExtension(path).Equals(Strings.BlockFileExtension(), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// starts and opens a new rhino window of the input file paths
    /// </summary>
    private static bool OpenInNewRhino(string filepath, out string reason)
    {
        var commandLineArgs = Environment.GetCommandLineArgs();
        if (commandLineArgs.Length < 1)
        {
            reason = Messages.LinkedFileRhinoStartFailed() + Strings.RhinoPathUnknownSuffix();
            return false;
        }
        var psi = new ProcessStartInfo()
        {
            FileName = commandLineArgs[0],
            UseShellExecute = true,
            Arguments = Strings.NewRhinoArguments(),
            Verb = Strings.ProcessOpenVerb(),
            WorkingDirectory = Path.GetDirectoryName(filepath)
                               ?? Directory.GetCurrentDirectory()
        };

        for (int i = 1; i < commandLineArgs.Length; i++)
        {
            string item = commandLineArgs[i];
            if (item.StartsWith(Strings.CommandLineSwitchPrefix(), StringComparison.Ordinal)
                && !item.Equals(Strings.NoSplashSwitch(), StringComparison.OrdinalIgnoreCase))
            {
                psi.Arguments += Strings.Space() + item;
            }
        }
        psi.Arguments += Strings.PathArgumentOpeningQuote() + filepath.Trim('\"') + Strings.Quote();
        var process = Process.Start(psi);
        if (process == null || process.HasExited)
        {
            process?.Dispose();
            reason = Messages.LinkedFileRhinoStartFailed();
            return false;
        }
        reason = Strings.Empty();
        ProcessWaitDialog.ShowWhileRunning(process);
        process.Dispose();

        return true;
    }
}
