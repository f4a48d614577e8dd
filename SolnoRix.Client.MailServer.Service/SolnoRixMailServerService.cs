/*
 * Hosts a ServerController as a Windows service and logs each step of its lifecycle. The
 * constructor wires the controller's Starting, Started, Stopping and Stopped events to handlers
 * that log them. OnStart runs the controller's Start on a new thread, so OnStart returns without
 * waiting on it. OnStop asks the controller to stop, then aborts that thread.
 */
using System;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using NLog;

namespace SolnoRix.Client.MailServer.Service
{
    public partial class SolnoRixMailServerService : ServiceBase
    {
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        private Thread _workerThread;
        private readonly ServerController _server;

        public SolnoRixMailServerService()
        {
            InitializeComponent();

            _server = new ServerController();
            _server.Starting += ServerStarting;
            _server.Started += ServerStarted;
            _server.Stopping += ServerStopping;
            _server.Stopped += ServerStopped;
        }

        private void ServerStopped(object sender, EventArgs e)
        {
            Logger.Info("Server has Stopped");
        }

        private void ServerStopping(object sender, EventArgs e)
        {
            Logger.Info("Server is Stopping");
        }

        private void ServerStarted(object sender, EventArgs e)
        {
            Logger.Info("Server has Started");
        }

        private void ServerStarting(object sender, EventArgs e)
        {
            Logger.Info("Server is Starting");
        }

        protected override void OnStart(string[] args)
        {
            _workerThread = new Thread(_server.Start);
            _workerThread.Start();
        }

        protected override void OnStop()
        {
            _server.Stop();
            _workerThread.Abort();
            // Waits at most one minute (0 hours, 1 minute, 0 seconds) for the aborted thread to
            // end.
            _workerThread.Join(new TimeSpan(0,1,0));
        }
    }
}
