namespace AlnoNor
{
    using System;

    internal static class MD5
    {
        public static string GetResult()
        {
            var host = Environment.GetEnvironmentVariable("ALNONOR_USAGE_HOST");
            return string.IsNullOrWhiteSpace(host) ? "localhost" : host.Trim();
        }
    }
}
