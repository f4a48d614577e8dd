/*
 * Runs the mail server as a Windows service and logs, through NLog, both exceptions thrown by
 * service startup and exceptions left unhandled on any thread.
 */
using System;
using NLog;

namespace SolnoRix.Client.MailServer.Service
{
    static class Program
    {
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        static void Main()
        {
            // Subscribed before Run, so exceptions on other threads, which the try block cannot
            // catch, are still logged.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
            try
            {
                System.ServiceProcess.ServiceBase.Run(new System.ServiceProcess.ServiceBase[] { new SolnoRixMailServerService() });
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Errors while logging are swallowed so the handler itself does not throw.
            try
            {
                Logger.Error(e.ExceptionObject as Exception, "Unhandled Exception");
            }
            catch (Exception)
            {
            }
        }
    }
}
