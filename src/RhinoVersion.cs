namespace AlnoNor
{
    using System;
    using Rhino;

    static class RhinoVersion
    {
        public static bool IsOutdated()
        {
            Version version = RhinoApp.Version;
            return version.Major < 8 || version.Major == 8 && (version.Minor < 20 || version.Minor == 20 && version.Build < 25107);
        }
    }
}
