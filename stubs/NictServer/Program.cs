// Local replacement for the NICT time server (ntp-a1.nict.go.jp/cgi-bin/json): answers every HTTP
// request on 127.0.0.1:<port> with this machine's current time as {"id": ..., "st": <Unix seconds>}.
// Usage: NictServer [port]   (default 8123; 0 picks a free port). Prints the address it serves.
// In-process (the example, tests): NictServer.Start(0) serves on a background thread and returns the port;
// DaysAhead shifts the answer by whole days (the example's --days-ahead, for a later day's login bonus).
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class NictServer
{
    public static int DaysAhead { get; set; }

    public static void Main(string[] args)
    {
        var port = Start(args.Length > 0 ? int.Parse(args[0]) : 8123);
        Console.WriteLine($"http://127.0.0.1:{port}/");
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>
    /// Serves on 127.0.0.1:port (0 picks a free port) from a background thread; returns the port.
    /// </summary>
    public static int Start(int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                var client = listener.AcceptTcpClient();
                Task.Run(() => Answer(client));
            }
        }) { IsBackground = true }.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    private static void Answer(TcpClient client)
    {
        using (client)
        using (var stream = client.GetStream())
        {
            // Reads the request up to its blank line; the path and headers do not matter.
            var reader = new StreamReader(stream, Encoding.ASCII);
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }

            var st = (DateTimeOffset.UtcNow.AddDays(DaysAhead).ToUnixTimeMilliseconds() / 1000.0).ToString("F3", CultureInfo.InvariantCulture);
            var body = $"{{\"id\": \"localhost\", \"st\": {st}}}";
            var head = $"HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n";
            var bytes = Encoding.ASCII.GetBytes(head + body);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
