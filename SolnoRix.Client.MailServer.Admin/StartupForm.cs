/*
 * The address box starts with the saved server address. Sign In trims the typed address and puts
 * it into the WCF address format. It then builds a MailServerControlClient and calls Login. Only
 * when Login returns does the form keep the client, set LoginOk and close. Any exception is
 * logged, shown in MessageLabel, and leaves the form open for another try. However the window
 * closes, LoginComplete is raised, and listeners read LoginOk, ServerAddress and
 * MailServerWcfClient from the form. The address is not written back to Settings here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NLog;
using SolnoRix.Client.MailServer.Admin.MailServerControl;
using SolnoRix.Client.MailServer.Admin.Properties;

namespace SolnoRix.Client.MailServer.Admin
{
    /// <summary>
    /// Asks for the mail server's address and signs in to its control service. A failed sign-in
    /// is shown and the user may try again or cancel; LoginComplete is raised when the window
    /// closes, with LoginOk telling which.
    /// </summary>
    public class StartupForm : Form
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// A composite format string; its {0} placeholder receives the trimmed server address.
        /// </summary>
        private readonly string _wcfAddressFormat;
        internal readonly TextBox ServerAddressTextBox;
        internal readonly Label MessageLabel;
        internal readonly Button LoginButton;

        public event EventHandler LoginComplete;

        public StartupForm(string wcfAddressFormat)
        {
            _wcfAddressFormat = wcfAddressFormat;

            Text = string.Format("{0} - Sign In", Settings.Default.ApplicationTitle);
            ClientSize = new Size(420, 150);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;

            Controls.Add(new Label { Text = "Mail server address:", Location = new Point(12, 15), AutoSize = true });
            ServerAddressTextBox = new TextBox { Text = Settings.Default.MailServerAddress, Location = new Point(140, 12), Width = 265 };
            MessageLabel = new Label { Location = new Point(12, 45), Size = new Size(395, 60), ForeColor = Color.DarkRed };
            LoginButton = new Button { Text = "Sign In", Location = new Point(240, 112), Width = 80 };
            var cancelButton = new Button { Text = "Cancel", Location = new Point(325, 112), Width = 80, DialogResult = DialogResult.Cancel };
            LoginButton.Click += LoginButtonClick;
            cancelButton.Click += (sender, e) => Close();
            Controls.AddRange(new Control[] { ServerAddressTextBox, MessageLabel, LoginButton, cancelButton });
            AcceptButton = LoginButton;
            CancelButton = cancelButton;
            // Raised on every close: after a successful sign-in, on Cancel and from the window's
            // close box alike.
            FormClosed += (sender, e) => LoginComplete?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stays false unless a Login call returned without throwing.
        /// </summary>
        public bool LoginOk { get; private set; }

        /// <summary>
        /// Set before each attempt, so after a failure it holds the address that failed.
        /// </summary>
        public string ServerAddress { get; private set; }

        /// <summary>
        /// Null unless sign-in succeeded. A client whose Login threw is not kept, and each attempt
        /// builds a new one.
        /// </summary>
        public MailServerControlClient MailServerWcfClient { get; private set; }

        private void LoginButtonClick(object sender, EventArgs e)
        {
            ServerAddress = ServerAddressTextBox.Text.Trim();
            try
            {
                // Login blocks the UI thread, so the wait cursor shows meanwhile; the finally
                // block restores the cursor on both success and failure.
                UseWaitCursor = true;
                var client = new MailServerControlClient(string.Format(_wcfAddressFormat, ServerAddress));
                client.MailServerControlProxy.Login();
                MailServerWcfClient = client;
                LoginOk = true;
                Close();
            }
            catch (Exception ex)
            {
                Logger.Info("Failed to sign in to: {0}.  Error: {1}", ServerAddress, ex.Message);
                MessageLabel.Text = string.Format("Could not sign in to the mail server at '{0}': {1}\r\nCheck the address and try again, or Cancel.", ServerAddress, ex.Message);
            }
            finally
            {
                UseWaitCursor = false;
            }
        }
    }
}
