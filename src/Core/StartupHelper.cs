namespace AlnoNor
{
    internal static class StartupHelper
    {
        public static bool LoadAtStartup() => !봉.뵊(Preference.DisableDoubleClickGroupEdit);
    }
}
