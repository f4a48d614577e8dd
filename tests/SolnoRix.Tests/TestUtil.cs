using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

// Tests share ports, the mail data folder and static state, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SolnoRix.Tests
{
    internal static class TestUtil
    {
        public static DirectoryInfo NewTempFolder()
        {
            var dir = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "srx-test-" + Guid.NewGuid().ToString("N")));
            dir.Create();
            return dir;
        }

        /// <summary>
        /// Copies a settings template shipped beside the assemblies to target (into a new temp
        /// folder when none is given) and returns the copy's path.
        /// </summary>
        public static string CopyShippedFile(string shippedName, string target = null)
        {
            target = target ?? Path.Combine(NewTempFolder().FullName, shippedName);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, shippedName), target, true);
            return target;
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
