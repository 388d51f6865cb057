// Stand-in for the host's API (Grasshopper): the few members the plug-in calls. The stand-in runs no Grasshopper
// canvas; the library folders are the real ones of this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Grasshopper
{
    public static class Instances
    {
        /// <summary>The open Grasshopper canvas: always null, no Grasshopper window runs in the stand-in.</summary>
        public static GUI.Canvas.GH_Canvas ActiveCanvas => null;
    }

    public static class Folders
    {
        /// <summary>Grasshopper's standard library folder: %APPDATA%/Grasshopper/Libraries.</summary>
        static string DefaultAssemblyFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Grasshopper", "Libraries");

        /// <summary>The folders added by the user: the environment variable GRASSHOPPER_LIBRARIES (path-separated).</summary>
        public static List<string> CustomAssemblyFolders =>
            (Environment.GetEnvironmentVariable("GRASSHOPPER_LIBRARIES") ?? "")
                .Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries)
                .Select(f => f.Trim()).Where(f => f.Length > 0).Distinct().ToList();

        /// <summary>The existing folders searched for assemblies (.gha): the standard one and the custom ones, with their subfolders.</summary>
        public static List<Kernel.GH_AssemblyFolderInfo> AssemblyFolders =>
            new[] { DefaultAssemblyFolder }.Concat(CustomAssemblyFolders)
                .Where(Directory.Exists).Distinct(StringComparer.OrdinalIgnoreCase)
                .Select(f => new Kernel.GH_AssemblyFolderInfo(f, SearchOption.AllDirectories)).ToList();
    }
}

namespace Grasshopper.Kernel
{
    public class GH_AssemblyFolderInfo
    {
        public GH_AssemblyFolderInfo(string folder, SearchOption searchOption) { Folder = folder; SearchOption = searchOption; }
        public readonly string Folder;
        public SearchOption SearchOption { get; }
    }
}

namespace Grasshopper.GUI.Canvas
{
    /// <summary>Grasshopper's canvas; never created by the stand-in.</summary>
    public sealed class GH_Canvas
    {
        GH_Canvas() { }
    }
}

namespace Grasshopper.Plugin
{
    public static class Commands
    {
        /// <summary>Grasshopper's unload command: it would close Grasshopper and unload its plug-ins; none are loaded here.</summary>
        public static void Run_GrasshopperUnloadPlugin() =>
            Rhino.RhinoApp.WriteLine("Grasshopper and its plug-ins would be unloaded now (no Grasshopper is loaded in the stand-in).");
    }
}
