// Stand-in for an Inmarsat FleetBroadband terminal (a device this machine lacks): answers the AT
// commands of its TCP command port with OK, or ERROR for a command it does not know, and logs
// each one. Usage: FleetBroadbandTerminal.exe [port] (default 5454).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace FleetBroadbandTerminal
{
    /// <summary>
    /// A background thread accepts connections on the loopback address until accepting throws, as
    /// it does once the listener is stopped, and gives each client its own background thread. Serve
    /// gathers bytes into a line until CR or LF, skips empty lines, trims the command and writes
    /// Answer's reply framed by CRLF before and after.
    /// </summary>
    public static class Program
    {
        private static readonly Regex[] KnownCommands =
        {
            new Regex(@"^AT$"),
            new Regex("^AT\\+CGDCONT=\\d+,\"IP\",\"[^\"]+\"$"),
            new Regex(@"^AT\+CGEQ(REQ|MIN)=\d+(,\d+)+$"),
            new Regex(@"^AT\+CGACT=[01],\d+$"),
            new Regex(@"^AT_IAPPPCONNECT=\d+$")
        };

        public static void Main(string[] args)
        {
            var listener = Start(args.Length > 0 ? int.Parse(args[0]) : 5454);
            Console.WriteLine("FleetBroadband terminal stand-in listening on port {0}", ((IPEndPoint)listener.LocalEndpoint).Port);
            Thread.Sleep(Timeout.Infinite);
        }

        public static TcpListener Start(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = listener.AcceptTcpClient();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        public static string Answer(string command)
        {
            foreach (var known in KnownCommands)
            {
                if (known.IsMatch(command))
                {
                    return "OK";
                }
            }
            return "ERROR";
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var line = new StringBuilder();
                int b;
                try
                {
                    while ((b = stream.ReadByte()) >= 0)
                    {
                        if (b != '\r' && b != '\n')
                        {
                            line.Append((char)b);
                            continue;
                        }
                        if (line.Length == 0)
                        {
                            continue;
                        }
                        var command = line.ToString().Trim();
                        line.Clear();
                        var answer = Answer(command);
                        Console.WriteLine("{0:HH:mm:ss} {1} -> {2}", DateTime.Now, command, answer);
                        var reply = Encoding.ASCII.GetBytes("\r\n" + answer + "\r\n");
                        stream.Write(reply, 0, reply.Length);
                    }
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
