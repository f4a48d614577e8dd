// Stand-in for the shore email transfer server (a server this machine cannot have): hosts
// IEmailTransferService over net.tcp on this machine, over a data folder laid out as
//   <data>/<installation id>/users.xml                   the installation's users (list of UserDTO)
//   <data>/<installation id>/queue/<user email>/*.eml    mail waiting for the ship (dropped in by hand)
//   <data>/<installation id>/received/<user email>/      mail uploaded by the ship, as .zip files
// Usage: EmailTransferServer.exe <data folder> [address] [largest upload in bytes]
using System;
using System.ServiceModel;
using System.Threading;
using SolnoRix.EmailTransfer.Interface;
using SolnoRix.Wcf;

namespace EmailTransferServer
{
    public static class Program
    {
        public const string DefaultAddress = "net.tcp://127.0.0.1:8731/EmailTransferService";

        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("Usage: EmailTransferServer.exe <data folder> [address] [largest upload in bytes]");
                return;
            }
            var address = args.Length > 1 ? args[1] : DefaultAddress;
            Start(args[0], address, args.Length > 2 ? long.Parse(args[2]) : 10 * 1024 * 1024);
            Console.WriteLine("Email transfer server stand-in at {0} over {1}", address, args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHostHelper<EmailTransferService, IEmailTransferService> Start(string dataFolder, string address, long maxUploadBytes)
        {
            EmailTransferService.DataFolder = dataFolder;
            EmailTransferService.MaxUploadBytes = maxUploadBytes;
            var host = new ServiceHostHelper<EmailTransferService, IEmailTransferService>(address, new NetTcpBinding(SecurityMode.None));
            host.StartService();
            return host;
        }
    }
}
