namespace AlnoNor
{
    /// <summary>
    /// When Rhino should load the plug-in: at start-up while double-click group editing is on, since that editing
    /// starts from the plug-in's mouse callback, which only listens once the plug-in is loaded; else when needed.
    /// </summary>
    internal static class StartupHelper
    {
        public static bool LoadAtStartup() => !뵊.봉.뵊(뵊.봁.뵈);
    }
}
