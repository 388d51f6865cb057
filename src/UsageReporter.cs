using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using System.Net;

namespace AlnoNor
{
    internal static partial class UsageReporter
    {
        private static readonly ConcurrentDictionary<ushort, int> usageCounts = new ConcurrentDictionary<ushort, int>();
        private static double lastSendMinutes = -100;
        private static readonly double sendIntervalMinutes = 0.5;
        private static readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);

        public static void Record(UsageId usageId)
        {
            double nowMinutes = System.DateTime.Now.TimeOfDay.TotalMinutes;
            if (lastSendMinutes > nowMinutes)
                lastSendMinutes = -100;

            ushort key = GetKey(usageId);
            usageCounts.AddOrUpdate(key, 1, (usageKey, count) => count + 1);

            if (nowMinutes - lastSendMinutes > sendIntervalMinutes)
            {
                lastSendMinutes = nowMinutes;
                Task.Run(FlushAsync);
            }
        }
        public static ushort GetKey(UsageId usageId) { return (ushort)usageId; }
        private static async Task FlushAsync()
        {
            await sendLock.WaitAsync();
            try
            {
                var data = usageCounts.ToArray();
                if (data.Length == 0)
                    return;
                var ip = await ResolveServerAsync();
                if (ip == null)
                    return;
                await ConnectAndSendAsync(ip, data);
            }
            finally { sendLock.Release(); }
        }

        private static async Task<IPAddress> ResolveServerAsync()
        {
            try
            {
                var addresses = await Dns.GetHostAddressesAsync(UsageServerAddress.GetHost());
                return addresses.Length > 0 ? addresses[0] : null;
            }
            catch { return null; }
        }

        private static async Task ConnectAndSendAsync(IPAddress ip, KeyValuePair<ushort, int>[] pairs)
        {
            using (var client = new TcpClient())
            {
                var connect = client.ConnectAsync(ip, UsageServerAddress.GetPort());
                if (await Task.WhenAny(connect, Task.Delay(5000)) != connect)
                    throw new TimeoutException(Strings.UsageServerTimeout());
                if (!client.Connected)
                    return;
                using (var stream = client.GetStream())
                {
                    var data = UsageReportEncoder.AddHeaderAndTrailer(UsageReportEncoder.ToByteArray(pairs));
                    await stream.WriteAsync(data, 0, data.Length);
                    HandleResponse(await ReadResponseAsync(stream));
                }
            }
        }

        private static async Task<byte[]> ReadResponseAsync(NetworkStream stream)
        {
            using (var ms = new MemoryStream())
            {
                var buffer = new byte[1024];
                var timeout = new System.Threading.CancellationTokenSource(10000);
                try
                {
                    while (true)
                    {
                        var bytes = await stream.ReadAsync(buffer, 0, buffer.Length, timeout.Token);
                        if (bytes <= 0)
                            break;
                        ms.Write(buffer, 0, bytes);
                    }
                }
                catch (OperationCanceledException) { }
                return ms.ToArray();
            }
        }
        private static void HandleResponse(byte[] data)
        {
            if (data.Length == 0)
                return;
            var values = Encoding.UTF8.GetString(data).Split(new string[] { Strings.UsageResponseSeparator() }, StringSplitOptions.RemoveEmptyEntries);
            if (values.Length == 0)
                return;
            // check version ==========================
            if (values.Length > 0)
            {
                var ver = values[0];
                ProductInfo.VersionChecked = true;
                if (ProductInfo.IsValidVersion(ver) && ver.CompareTo(ProductInfo.GetCurrentVersion()) > 0)
                {
                    ProductInfo.LatestVersion = ver;
                    ProductInfo.UpdateAvailable = true;
                }
            }
            // check message ==========================
            if (values.Length > 1)
            {
                var msg = values[1];
                var url = values.Length > 2 ? values[2] : Strings.Empty();
                Notice.Post(msg, url);
            }
        }
    }
}
