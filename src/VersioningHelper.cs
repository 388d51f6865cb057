namespace AlnoNor
{
    class VersioningHelper
    {
        internal const string BUILD = "2026.07.08.1122";
    }
}
