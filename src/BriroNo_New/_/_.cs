using Rhino.DocObjects;
using System;
using System.Diagnostics;
using System.IO;

namespace 뵊;

internal class 뵚
{
    /// <summary>
    /// Checking of block definition is originally from a external block definition file
    /// </summary>
    public static bool 뵊(
        InstanceDefinition? idef, out bool shouldStop, out string reason)
    {
        shouldStop = false;
        var path = idef?.SourceArchive;

        //no source file path
        if (IsBlockFile(path) == false)
        {
            reason = 볱.뵅();
            return false;
        }

        //file path doesn't exists / is read only
        var fileInfo = new FileInfo(path);
        if (fileInfo.Exists == false || fileInfo.IsReadOnly == true)
        {
            reason = 볱.뵁();
            return false;
        }

        //file path has been updated
        var currModified = File.GetLastWriteTime(path);
        var suc = OpenInNewRhino(path, out reason);
        var finalModified = File.GetLastWriteTime(path);
        if (finalModified.Ticks > currModified.Ticks)
            shouldStop = true;

        return suc;
    }

    private static bool IsBlockFile(string? path)
    {
        if(string.IsNullOrEmpty(path))
            return false;
        return Path.GetExtension(path).Equals(a.bl.볽봐(), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// starts and opens a new rhino window of the input file paths
    /// </summary>
    private static bool OpenInNewRhino(string filepath, out string reason)
    {
        var cmd_args = Environment.GetCommandLineArgs();
        if (cmd_args.Length < 1)
        {
            reason = 볱.봑() + a.bl.볽뵒();
            return false;
        }
        var psi = new ProcessStartInfo()
        {
            FileName = cmd_args[0],
            UseShellExecute = true,
            Arguments = a.bl.볽뵁(),
            Verb = a.bl.볽봺(),
            WorkingDirectory = Path.GetDirectoryName(filepath)
                               ?? Directory.GetCurrentDirectory()
        };

        for (int i = 1; i < cmd_args.Length; i++)
        {
            string item = cmd_args[i];
            if (item.StartsWith(a.bl.볽뵎(), StringComparison.Ordinal)
                && !item.Equals(a.bl.볽볬(), StringComparison.OrdinalIgnoreCase))
            {
                psi.Arguments += a.bl.볭() + item;
            }
        }
        psi.Arguments += a.bl.볽볳() + filepath.Trim('\"') + a.bl.뵆뵌();
        var p = Process.Start(psi);
        if (p == null || p.HasExited)
        {
            p?.Dispose();
            reason = 볱.봑();
            return false;
        }
        reason = a.bl.뵊();
        ProcessWaitDialog.ShowWhileRunning(p);
        p.Dispose();

        return true;
    }
}
