using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Rhino;
using Rhino.Runtime;
using Rhino.UI;

namespace 뵊
{
    internal readonly struct UsageInfo
    {
        private readonly string version;
        private readonly string machineId;
        private readonly string userName;
        private readonly string platform;
        private readonly long timestamp;
        private readonly string timeZone;

        public string GetVersion() { return version; }
        public string GetMachineId() { return machineId; }
        public string GetUserName() { return userName; }
        public string GetPlatform() { return platform; }
        public long GetTimestamp() { return timestamp; }
        public string GetTimeZone() { return timeZone; }
        public string GetReserved1() { return a.bl.뵆뵁(); }
        public string GetReserved2() { return a.bl.뵆뵁(); }
        public string GetReserved3() { return a.bl.뵆뵁(); }
        public short GetLanguageId() { return (short)Localization.CurrentLanguageId; }

        private UsageInfo(string machineId, string userName, string version, string os, long timestamp, string timezone)
        {
            this.machineId = machineId;
            this.userName = userName;
            this.version = version;
            platform = os;
            this.timestamp = timestamp;
            timeZone = timezone;
        }
        public static UsageInfo Create()
        {
            string version = string.Format(a.bl.뵆봺(), System.Environment.OSVersion.Version.Major, RhinoApp.Version.Major, RhinoApp.Version.Minor, ProductInfo.GetCurrentVersion());
            string userName = System.Environment.UserName;
            string machineId = ProductInfo.GetMachineId();
            string os = a.bl.뵊();
            if (HostUtils.RunningOnWindows)
                os += a.bl.뵆뵎();
            if (HostUtils.RunningOnOSX)
                os += a.bl.뵆볬();
            os += RuntimeInformation.FrameworkDescription;
            var timestamp = System.DateTime.SpecifyKind(System.DateTime.UtcNow, DateTimeKind.Utc).ToBinary();
            var zone = System.TimeZoneInfo.Local;
            var timezone = string.Format(a.bl.뵆볳(), zone.BaseUtcOffset.TotalHours, zone.Id);
            return new UsageInfo(machineId, userName, version, os, timestamp, timezone);
        }
    }
    internal static class ProductInfo
    {
        private static readonly string currentVersion = a.bl.뵆볷().Replace(a.bl.볭(), a.bl.뵆뵁());
        public static string ProductCode = a.bl.뵆뵟();
        public static Guid SessionId = System.Guid.NewGuid();
        public static string LatestVersion;
        public static bool UpdateAvailable = false;
        public static bool VersionChecked = false;

        public static string GetCurrentVersion() { return currentVersion; }
        public static string GetVersion() { return currentVersion; }
        // No licence exists and none is granted; there is no trial data, so no trial is running.
        public static bool IsLicensed => false;
        public static bool IsTrial => false;
        public static int TrialDaysLeft => 0;

        public static bool IsValidVersion(string majorVer)
        {
            if (string.IsNullOrEmpty(majorVer) || majorVer.Length != 15 || !majorVer.Contains('.'))
                return false;
            return majorVer.Split('.').Length == 4;
        }

        public static string GetMachineId()
        {
            return HostUtils.RunningOnWindows ? GetWindowsMachineId() : GetMacMachineId();
        }

        private static string GetWindowsMachineId()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(a.bl.뵆볤()))
                if (key != null)
                    return key.GetValue(a.bl.뵆볲()).ToString();
            var ver1 = ReadRegistryValue(a.bl.뵆볤(), a.bl.뵆볲());
            if (!string.IsNullOrEmpty(ver1))
                return ver1;
            var ver2 = ReadRegistryValue(a.bl.뵆봭(), a.bl.뵆볰());
            var ver3 = GetHardwareSerial();
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(ver1))
                sb.Append(ver1);
            if (!string.IsNullOrEmpty(ver2))
                sb.Append(ver2);
            if (!string.IsNullOrEmpty(ver3))
                sb.Append(ver3);
            return HashToGuid(sb.ToString());
        }
        private static string GetHardwareSerial()
        {
            var result = string.Empty;
            using (var disk = new System.Management.ManagementClass(a.bl.뵆뵍()))
            {
                using (var instances = disk.GetInstances())
                {
                    foreach (System.Management.ManagementObject instance in instances)
                    {
                        foreach (var prop in instance.Properties)
                        {
                            if (prop.Name == a.bl.뵆뵏())
                            {
                                result = prop.Value.ToString();
                                return result;
                            }
                        }
                    }
                }
            }
            return result;
        }
        private static string ReadRegistryValue(string key, string name)
        {
            using (var keyLocation = Registry.LocalMachine.OpenSubKey(key))
            {
                if (keyLocation != null)
                    if (keyLocation.GetValue(name) != null)
                        return keyLocation.GetValue(name).ToString();
            }
            return null;
        }

        private static string GetMacMachineId()
        {
            return HashToGuid(RunShell(a.bl.뵆복()) + RunShell(a.bl.뵆봠()));
        }
        private static string RunShell(string command)
        {
            var p = new System.Diagnostics.Process();
            p.StartInfo = new System.Diagnostics.ProcessStartInfo()
            {
                FileName = a.bl.뵆볭(),
                Arguments = a.bl.뵆뵚() + command + a.bl.뵆뵌(),
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            p.Start();

            string output = p.StandardOutput.ReadToEnd().Trim();
            p.WaitForExit();
            p.Dispose();
            return string.IsNullOrEmpty(output) ? string.Empty : output;
        }

        public static string HashToGuid(string ver)
        {
            using (MD5 md5 = MD5.Create())
            {
                var guid = new System.Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(ver)));
                return guid.ToString();
            }
        }
    }
}
