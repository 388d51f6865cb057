namespace AlnoNor
{
    using System;
    using Rhino;

    static class 봢
    {
        public static bool 뵊()
        {
            Version version = RhinoApp.Version;
            return version.Major < 8 || version.Major == 8 && (version.Minor < 20 || version.Minor == 20 && version.Build < 25107);
        }
    }
}
