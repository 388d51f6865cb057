// Stand-in for the host's API (RhinoCommon): what platform the host runs on.
using System;
using System.Runtime.InteropServices;

namespace Rhino.Runtime
{
    public static class HostUtils
    {
        public static bool RunningOnWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        public static bool RunningOnOSX => RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
    }
}
