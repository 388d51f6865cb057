namespace AlnoNor
{
    internal static class StartupHelper
    {
        public static bool LoadAtStartup() => !뵊.봉.뵊(뵊.봁.뵈);
    }
}
