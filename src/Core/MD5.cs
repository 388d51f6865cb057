// The usage server's host name, read by the usage reporter's endpoint (뵖, binaryWrite.cs).
namespace AlnoNor
{
    using System;

    /// <summary>The usage server's host name: the setting ALNONOR_USAGE_HOST (an environment variable), else this machine.</summary>
    internal static class MD5
    {
        public static string GetResult()
        {
            var host = Environment.GetEnvironmentVariable("ALNONOR_USAGE_HOST");
            return string.IsNullOrWhiteSpace(host) ? "localhost" : host.Trim();
        }
    }
}
