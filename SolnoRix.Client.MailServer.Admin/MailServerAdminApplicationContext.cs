using System;
using System.IO;
using System.ServiceModel;
using System.Windows.Forms;
using SolnoRix.Client.MailServer.Admin.Properties;
using SolnoRix.Client.MailServer.Configuration;
using SolnoRix.Client.MailServer.Admin.MailServerControl;
using SolnoRix.Client.UI;
using SolnoRix.Diagnostics;
using NLog;

namespace SolnoRix.Client.MailServer.Admin
{
    /// <summary>
    /// Keeps the message loop running across the login and main windows, and ends it when the main
    /// window closes or login fails.
    /// </summary>
    public class MailServerAdminApplicationContext : ApplicationContext
    {
        private StartupForm _startupForm;
        private MainForm _mainForm;
        private MailServerControlClient _wcfClient;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Initialises the logging.
        /// </summary>
        private static void InitialiseLogging()
        {
             // Add the file logging target
             var mailServerDataFolder = new MailServerDataFolder();
             // The log file sits in the mail server data folder, so the admin tool and the server
             // data are kept together.
             string logFileName = Path.Combine(mailServerDataFolder.DataFolder.FullName, "Mail.Transfer.Controller.Log.Txt");
             Log.AddDefaultFileLogTarget(new FileInfo(logFileName));
            
            // Write the log header on start up
            Log.WriteLogHeader();
        }

        public MailServerAdminApplicationContext()
        {
            try
            {
                InitialiseLogging();
                
                // Show the login or main window
                ShowLoginOrMainWindow();
            }
            catch (Exception ex)
            {
                ExceptionManager.DisplayCriticalException("", ex);
            }
        }

        /// <summary>
        /// Shows the login or main window.
        /// </summary>
        private void ShowLoginOrMainWindow()
        {
            // A format string with the server address as its only placeholder, filled in by
            // string.Format before each login.
            var wcfAddressFormat = SolnoRix.Client.MailServer.Configuration.MailServerControl.ServiceAddress;
            string serverAddress = Settings.Default.MailServerAddress;
            // A successful login with the saved address skips the login window entirely.
            if (AttemptLoginWithLastKnownDetails(wcfAddressFormat, serverAddress))
            {
                // Show the main window
                ShowMainWindow(_wcfClient, serverAddress);
            }
            else
            {
                // Show the login window              
                ShowLoginWindow(wcfAddressFormat);
            }
        }

        /// <summary>
        /// Attempts the login with last known details.
        /// </summary>
        /// <param name="wcfAddressFormat">The WCF address format.</param>
        /// <param name="serverAddress">The server address.</param>
        /// <returns></returns>
        private bool AttemptLoginWithLastKnownDetails(string wcfAddressFormat, string serverAddress)
        {
            // Built outside the try block, so a malformed format string throws to the caller
            // instead of being treated as a failed login.
            string wcfAddress = string.Format(wcfAddressFormat, serverAddress);
            try
            {
                // Atempt to Login with the last known settings
                _wcfClient = new MailServerControlClient(wcfAddress);
                // Any exception from creating the client or logging in counts as a failed login
                // and falls back to the login window.
                _wcfClient.MailServerControlProxy.Login();
                return true;
            }
            catch (Exception ex)
            {
                // Logged at Info level because an unreachable saved address is an expected case,
                // not an error.
                Logger.Info("Failed to login with default server address: {0}.  Error: {1}", serverAddress, ex.Message);
                // The channel of the failed login is not used again, so it is not left open.
                if (_wcfClient != null)
                {
                    ((ICommunicationObject)_wcfClient.MailServerControlProxy).Abort();
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the login window.
        /// </summary>
        /// <param name="wcfAddressFormat">The WCF address format.</param>
        private void ShowLoginWindow(string wcfAddressFormat)
        {
            // Create the startup form
            _startupForm = new StartupForm(wcfAddressFormat);
            // The startup form only raises this event; the context decides whether to open the
            // main window or exit.
            _startupForm.LoginComplete += StartupFormLoginComplete;

            // Show the start up form
            _startupForm.Show();
        }

        /// <summary>
        /// Handles the LoginComplete event of the StartupForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        private void StartupFormLoginComplete(object sender, EventArgs e)
        {
            try
            {
                // Get the login result (success / fail)
                bool loginOk = _startupForm.LoginOk;
                string serverAddress = _startupForm.ServerAddress;
                // The client built by the startup form is taken over here, so the main window uses
                // the connection that actually logged in.
                _wcfClient = _startupForm.MailServerWcfClient;
                // Dropping the reference lets the startup form be collected once it closes.
                _startupForm = null;
                if (loginOk)
                {
                    // Show the main window
                    ShowMainWindow(_wcfClient, serverAddress);
                }
                else
                {
                    // Closes the application context
                    Close();
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.DisplayCriticalException("", ex);
            }
        }

        /// <summary>
        /// Shows the main window.
        /// </summary>
        /// <param name="serverAddress">The server address.</param>
        private void ShowMainWindow(MailServerControlClient wcfClient, string serverAddress)
        {
            // The address signed in to, from either path, is the one saved at exit. Assigned even
            // when unchanged: Mono saves a user setting never assigned as empty.
            Settings.Default.MailServerAddress = serverAddress;
            // Create the main window
            _mainForm = new MainForm(wcfClient, serverAddress);
            // Closing the main window ends the application, since the context owns no other form
            // by then.
            _mainForm.FormClosed += MainFormFormClosed;

            // Show the main window
            _mainForm.Show();
        }

        /// <summary>
        /// Handles the FormClosed event of the MainForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        private void MainFormFormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // Saved before exit so the server address last used is offered again on the next
                // start.
                Settings.Default.Save();
                Close();
            }
            catch (Exception ex)
            {
                ExceptionManager.DisplayCriticalException("", ex);
            }
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        private void Close()
        {
            // Ends the message loop started with this context, which lets Application.Run return.
            ExitThread();
        }
    }
}
