using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AlnoNor
{
    internal static class UsageReportEncoder
    {
        public static byte[] ToByteArray(KeyValuePair<ushort, int>[] usageCounts)
        {
            var counter = BriroNoPlugIn.Instance;

            List<byte> byteArrays = new List<byte>();
            byteArrays.AddRange(ToByteArrayWithHead(counter.GetBlockCount()));
            byteArrays.AddRange(ToByteArrayWithHead(counter.GetBlockName()));
            byteArrays.AddRange(ToByteArrayWithHead(counter.GetLayerCount()));
            byteArrays.AddRange(ToByteArrayWithHead(counter.GetLayerName()));
            byteArrays.AddRange(ToByteArrayWithHead(counter.GetLineCount()));
            byteArrays.AddRange(ToByteArrayWithHead(counter.GetCircleRectCount()));
            byteArrays.AddRange(ToByteArrayWithHead(counter.GetArcCount()));
            byteArrays.AddRange(ToByteArrayWithHead(counter.GetPolylineCount()));

            byteArrays.AddRange(BitConverter.GetBytes(counter.GetCurveCount()));
            byteArrays.AddRange(BitConverter.GetBytes(counter.GetPolyCurveCount()));

            byteArrays.AddRange(ToByteArrayWithHead(BriroNoPlugIn.guid));
            byteArrays.AddRange(BitConverter.GetBytes(usageCounts.Length));

            foreach (var pair in usageCounts)
            {
                byteArrays.AddRange(BitConverter.GetBytes(pair.Key));
                byteArrays.AddRange(BitConverter.GetBytes(pair.Value));
            }

            return byteArrays.ToArray();
        }

        public static byte[] AddHeaderAndTrailer(byte[] payload)
        {

            var framed = new byte[payload.Length + 20];

            BitConverter.GetBytes(8.888888).CopyTo(framed, 0);
            BitConverter.GetBytes(framed.Length).CopyTo(framed, 8);
            BitConverter.GetBytes(payload.Length).CopyTo(framed, 12);
            payload.CopyTo(framed, 16);
            BitConverter.GetBytes(9999).CopyTo(framed, payload.Length + 16);
            return framed;
        }

        private static List<byte> ToByteArrayWithHead(Guid guid)
        {
            var bytes = guid.ToByteArray();
            var byteArrays = new List<byte>();
            byteArrays.AddRange(BitConverter.GetBytes(bytes.Length));
            byteArrays.AddRange(bytes);
            return byteArrays;
        }

        private static List<byte> ToByteArrayWithHead(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            var byteArrays = new List<byte>();
            byteArrays.AddRange(BitConverter.GetBytes(bytes.Length));
            byteArrays.AddRange(bytes);
            return byteArrays;
        }
    }

    internal static class UsageServerAddress
    {
        public static string GetHost() => host;
        public static int GetPort() => port;

        private static readonly string host = UsageHost.Get();
        private static readonly int port = 8999;
    }
}
