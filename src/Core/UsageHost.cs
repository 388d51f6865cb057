namespace AlnoNor
{
    using System;

    internal static class UsageHost
    {
        public static string Get()
        {
            var host = Environment.GetEnvironmentVariable("ALNONOR_USAGE_HOST");
            return string.IsNullOrWhiteSpace(host) ? "localhost" : host.Trim();
        }
    }
}
