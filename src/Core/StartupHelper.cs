namespace AlnoNor
{
    internal static class StartupHelper
    {
        public static bool LoadAtStartup() => !Preferences.Get(Preference.DisableDoubleClickGroupEdit);
    }
}
