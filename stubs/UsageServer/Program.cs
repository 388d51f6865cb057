// STAND-IN for the plug-in's usage server, which can't be had here: not the real server. It listens on this machine
// (the plug-in's endpoint UsageServerAddress = ALNONOR_USAGE_HOST, default localhost, port 8999), reads each usage report that the
// usage reporter (src/UsageReporter.cs) sends as framed by UsageReportEncoder (src/UsageReportEncoder.cs), prints it, keeps
// the usage totals, and answers as the reporter expects: "latest version|message|url" (UTF-8), then closes.
// Settings, as Name=value arguments or ALNONOR_USAGE_<NAME> environment variables:
//   Port (8999), LatestVersion (yyyy.MM.dd.HHmm, default the plug-in's own version: no update),
//   Message (none), Url (none; only sent with a message). Run: mono UsageServer.exe LatestVersion=2026.08.01.0900 Message=Hello Url=https://example.com
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

static class Program
{
    const double Magic = 8.888888;
    const int Trailer = 9999, MaxPayload = 16 << 20;
    const string Separator = "|";
    static readonly ConcurrentDictionary<ushort, int> totals = new ConcurrentDictionary<ushort, int>();
    static Dictionary<string, string> settings;

    static int Main(string[] args)
    {
        settings = new[] { "Port=8999", "LatestVersion=2026.07.08.1122", "Message=", "Url=" }
            .Select(d => d.Split(new[] { '=' }, 2)).ToDictionary(d => d[0], d => Environment.GetEnvironmentVariable("ALNONOR_USAGE_" + d[0].ToUpperInvariant()) ?? d[1], StringComparer.OrdinalIgnoreCase);
        foreach (var arg in args.Select(a => a.Split(new[] { '=' }, 2)))
        {
            if (arg.Length != 2 || !settings.ContainsKey(arg[0])) { Console.Error.WriteLine($"Unknown setting: {string.Join("=", arg)} (settings: {string.Join(", ", settings.Keys)})"); return 2; }
            settings[arg[0]] = arg[1];
        }
        if (!int.TryParse(settings["Port"], out int port) || port <= 0 || port > 65535) { Console.Error.WriteLine("Port must be 1-65535."); return 2; }
        if (settings.Values.Any(v => v.Contains(Separator))) { Console.Error.WriteLine($"No setting may contain '{Separator}'."); return 2; }

        var listeners = new List<TcpListener> { new TcpListener(IPAddress.Loopback, port) };
        if (Socket.OSSupportsIPv6) listeners.Add(new TcpListener(IPAddress.IPv6Loopback, port));
        foreach (var listener in listeners) listener.Start();
        Console.WriteLine($"Usage server stand-in listening on localhost:{port}; reply: {Reply()}");
        Task.WaitAll(listeners.Select(Serve).ToArray());
        return 0;
    }

    static async Task Serve(TcpListener listener)
    {
        while (true)
        {
            var client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => Handle(client));
        }
    }

    static string Reply()
    {
        string reply = settings["LatestVersion"];
        if (settings["Message"].Length > 0)
        {
            reply += Separator + settings["Message"];
            if (settings["Url"].Length > 0) reply += Separator + settings["Url"];
        }
        return reply;
    }

    static void Handle(TcpClient client)
    {
        string from = client.Client.RemoteEndPoint?.ToString();
        try
        {
            using (client)
            using (var stream = client.GetStream())
            {
                client.ReceiveTimeout = client.SendTimeout = 10000;
                var head = ReadExactly(stream, 16);
                double magic = BitConverter.ToDouble(head, 0);
                int total = BitConverter.ToInt32(head, 8), length = BitConverter.ToInt32(head, 12);
                if (magic != Magic || length < 0 || length > MaxPayload || total != length + 20)
                    throw new InvalidDataException("not a usage report frame");
                var payload = ReadExactly(stream, length);
                if (BitConverter.ToInt32(ReadExactly(stream, 4), 0) != Trailer)
                    throw new InvalidDataException("the frame's trailer is missing");
                Console.WriteLine($"Report from {from}: {Describe(payload)}");
                var reply = Encoding.UTF8.GetBytes(Reply());
                stream.Write(reply, 0, reply.Length);
                Console.WriteLine($"  replied: {Reply()}");
            }
        }
        catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is ArgumentException)
        {
            Console.WriteLine($"Rejected a connection from {from}: {ex.Message}");
        }
    }

    static byte[] ReadExactly(Stream stream, int count)
    {
        var buffer = new byte[count];
        for (int read = 0, n; read < count; read += n)
            if ((n = stream.Read(buffer, read, count - read)) <= 0) throw new IOException("the connection closed inside a frame");
        return buffer;
    }

    /// <summary>Decodes the payload (statistics of the document, plug-in id, usage counts), adds the counts to the totals.</summary>
    static string Describe(byte[] p)
    {
        int pos = 0;
        byte[] Take(int n) { if (n < 0 || pos + n > p.Length) throw new InvalidDataException("the payload is cut short"); var b = new byte[n]; Array.Copy(p, pos, b, 0, n); pos += n; return b; }
        int Int() => BitConverter.ToInt32(Take(4), 0);
        string Str() => Encoding.UTF8.GetString(Take(Int()));
        string List(string names) => names.Length == 0 ? "" : " [" + names.Replace("\n", ", ") + "]";

        string blocks = Str(), blockNames = Str(), layers = Str(), layerNames = Str();
        string lines = Str(), circlesRects = Str(), arcs = Str(), polylines = Str();
        int curves = Int(), polyCurves = Int();
        var plugIn = new Guid(Take(Int()));
        int count = Int();
        var usage = new List<string>();
        for (int i = 0; i < count; i++)
        {
            ushort id = BitConverter.ToUInt16(Take(2), 0);
            int uses = Int();
            totals[id] = uses;
            usage.Add($"{id}={uses}");
        }
        if (pos != p.Length) throw new InvalidDataException("the payload has trailing bytes");
        return $"plug-in {plugIn}; blocks {blocks}{List(blockNames)}; layers {layers}{List(layerNames)}; " +
               $"lines {lines}, circles/rectangles {circlesRects}, arcs {arcs}, polylines {polylines}, curves {curves}, polycurves {polyCurves}; " +
               $"usage {string.Join(" ", usage)} (totals of {totals.Count} ids: {totals.Values.Sum()} uses)";
    }
}
