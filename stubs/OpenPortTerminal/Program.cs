// Stand-in for an Iridium OpenPort terminal (a device this machine lacks): writes its status page,
// text_status.ssi, with the connection state, signal strength and position given, and serves it
// over HTTP with the project's own file server.
// Usage: OpenPortTerminal.exe [port] [connected 0|1] [signal 0-99] [latitude dd:mm.mmm] [longitude dd:mm.mmm]
// (defaults: 80 1 12 51:30.000 -01:15.500).
using System;
using System.IO;
using System.Threading;
using SolnoRix.Network.Protocol.Http;
using SolnoRix.Network.SocketServer;

namespace OpenPortTerminal
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string Arg(int i, string fallback) => args.Length > i ? args[i] : fallback;
            var port = int.Parse(Arg(0, "80"));
            Start(port, Arg(1, "1"), Arg(2, "12"), Arg(3, "51:30.000"), Arg(4, "-01:15.500"));
            Console.WriteLine("OpenPort status page stand-in on http://127.0.0.1:{0}/text_status.ssi", port);
            Thread.Sleep(Timeout.Infinite);
        }

        public static Listener Start(int port, string connected, string signal, string latitude, string longitude)
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "openport-" + port));
            File.WriteAllText(Path.Combine(folder.FullName, "text_status.ssi"),
                $"<html><body>\n<p>Connected: {connected}</p>\n<p>Signal strength: {signal}</p>\n" +
                $"<p>Latitude: {latitude}</p>\n<p>Longitude: {longitude}</p>\n</body></html>\n");
            var listener = new Listener("OpenPort status page", new HttpServerProtocolHandlerFactory(folder));
            listener.Listen(port);
            return listener;
        }
    }
}
