using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AlnoNor
{
    internal static class 뵕
    {
        public static byte[] 뵊(KeyValuePair<ushort, int>[] vs)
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
            byteArrays.AddRange(BitConverter.GetBytes(vs.Length));

            foreach (var t in vs)
            {
                byteArrays.AddRange(BitConverter.GetBytes(t.Key));
                byteArrays.AddRange(BitConverter.GetBytes(t.Value));
            }

            return byteArrays.ToArray();
        }

        public static byte[] 뵊(byte[] byteArrayA)
        {

            var byteArrayAddto = new byte[byteArrayA.Length + 20];

            BitConverter.GetBytes(8.888888).CopyTo(byteArrayAddto, 0);
            BitConverter.GetBytes(byteArrayAddto.Length).CopyTo(byteArrayAddto, 8);
            BitConverter.GetBytes(byteArrayA.Length).CopyTo(byteArrayAddto, 12);
            byteArrayA.CopyTo(byteArrayAddto, 16);
            BitConverter.GetBytes(9999).CopyTo(byteArrayAddto, byteArrayA.Length + 16);
            return byteArrayAddto;
        }

        private static List<byte> ToByteArrayWithHead(Guid guid)
        {
            var bytes = guid.ToByteArray();
            var byteArrays = new List<byte>();
            byteArrays.AddRange(BitConverter.GetBytes(bytes.Length));
            byteArrays.AddRange(bytes);
            return byteArrays;
        }

        private static List<byte> ToByteArrayWithHead(string temps)
        {
            var byteArrayA = Encoding.UTF8.GetBytes(temps);
            var byteArrays = new List<byte>();
            byteArrays.AddRange(BitConverter.GetBytes(byteArrayA.Length));
            byteArrays.AddRange(byteArrayA);
            return byteArrays;
        }
    }

    internal static class 뵖
    {
        public static string 뵊() => key;
        public static Int32 봕() => tail;

        private static readonly string key = UsageHost.Get();
        private static readonly Int32 tail = 8999;
    }
}
