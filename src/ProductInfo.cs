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

namespace AlnoNor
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
        public string GetReserved1() { return Strings.UsageInfoEmpty(); }
        public string GetReserved2() { return Strings.UsageInfoEmpty(); }
        public string GetReserved3() { return Strings.UsageInfoEmpty(); }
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
            string version = string.Format(Strings.UsageVersionFormat(), System.Environment.OSVersion.Version.Major, RhinoApp.Version.Major, RhinoApp.Version.Minor, ProductInfo.GetCurrentVersion());
            string userName = System.Environment.UserName;
            string machineId = ProductInfo.GetMachineId();
            string os = Strings.Empty();
            if (HostUtils.RunningOnWindows)
                os += Strings.WindowsPlatformTag();
            if (HostUtils.RunningOnOSX)
                os += Strings.MacPlatformTag();
            os += RuntimeInformation.FrameworkDescription;
            var timestamp = System.DateTime.SpecifyKind(System.DateTime.UtcNow, DateTimeKind.Utc).ToBinary();
            var zone = System.TimeZoneInfo.Local;
            var timezone = string.Format(Strings.TimeZoneFormat(), zone.BaseUtcOffset.TotalHours, zone.Id);
            return new UsageInfo(machineId, userName, version, os, timestamp, timezone);
        }
    }
    internal static class ProductInfo
    {
        private static readonly string currentVersion = Strings.PluginVersion().Replace(Strings.Space(), Strings.UsageInfoEmpty());
        public static string ProductCode = Strings.ProductCode();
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

        public static bool IsValidVersion(string version)
        {
            if (string.IsNullOrEmpty(version) || version.Length != 15 || !version.Contains('.'))
                return false;
            return version.Split('.').Length == 4;
        }

        public static string GetMachineId()
        {
            return HostUtils.RunningOnWindows ? GetWindowsMachineId() : GetMacMachineId();
        }

        private static string GetWindowsMachineId()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(Strings.CryptographyRegistryKey()))
                if (key != null)
                    return key.GetValue(Strings.MachineGuidValueName()).ToString();
            var machineGuid = ReadRegistryValue(Strings.CryptographyRegistryKey(), Strings.MachineGuidValueName());
            if (!string.IsNullOrEmpty(machineGuid))
                return machineGuid;
            var productId = ReadRegistryValue(Strings.WindowsCurrentVersionRegistryKey(), Strings.ProductIdValueName());
            var boardSerial = GetHardwareSerial();
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(machineGuid))
                sb.Append(machineGuid);
            if (!string.IsNullOrEmpty(productId))
                sb.Append(productId);
            if (!string.IsNullOrEmpty(boardSerial))
                sb.Append(boardSerial);
            return HashToGuid(sb.ToString());
        }
        private static string GetHardwareSerial()
        {
            var result = string.Empty;
            using (var baseBoard = new System.Management.ManagementClass(Strings.BaseBoardWmiClass()))
            {
                using (var instances = baseBoard.GetInstances())
                {
                    foreach (System.Management.ManagementObject instance in instances)
                    {
                        foreach (var prop in instance.Properties)
                        {
                            if (prop.Name == Strings.SerialNumberPropertyName())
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
            return HashToGuid(RunShell(Strings.MacPlatformUuidCommand()) + RunShell(Strings.MacSerialNumberCommand()));
        }
        private static string RunShell(string command)
        {
            var process = new System.Diagnostics.Process();
            process.StartInfo = new System.Diagnostics.ProcessStartInfo()
            {
                FileName = Strings.BashPath(),
                Arguments = Strings.BashCommandPrefix() + command + Strings.Quote(),
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            process.Start();

            string output = process.StandardOutput.ReadToEnd().Trim();
            process.WaitForExit();
            process.Dispose();
            return string.IsNullOrEmpty(output) ? string.Empty : output;
        }

        public static string HashToGuid(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                var guid = new System.Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
                return guid.ToString();
            }
        }
    }
}
