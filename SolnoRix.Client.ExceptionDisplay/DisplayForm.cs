/*
 * Builds small, fixed-size message dialogs that open centred and cannot be resized, minimized or
 * maximized. DisplayForm lays out a read-only, vertically scrolling text box above an OK button
 * and keeps both in properties so callers can adjust them after construction. Each subclass only
 * passes a title and a message: three use fixed texts, and ExceptionDisplayForm shows whatever
 * message its caller supplies.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SolnoRix.Client.ExceptionDisplay
{
    /// <summary>
    /// A plain dialog: a title, a read-only text and an OK button that closes it.
    /// </summary>
    public class DisplayForm : Form
    {
        /// <summary>
        /// Protected, so a dialog is made only through one of the subclasses below.
        /// </summary>
        protected DisplayForm(string title, string text)
        {
            Text = title;
            ClientSize = new Size(460, 220);
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;

            // DialogResult.OK ends a modal ShowDialog on its own; the Close handler also closes
            // the form when it was opened with Show.
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom, Height = 30 };
            okButton.Click += (sender, e) => Close();
            MessageTextBox = new TextBox
            {
                Text = text,
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                Dock = DockStyle.Fill
            };
            // Docking is laid out from the last-added control back to the first. The button, added
            // second, takes the bottom 30 pixels, and the text box fills what is left. In the
            // other order the text box would fill the whole form and the button would sit on top
            // of it.
            Controls.Add(MessageTextBox);
            Controls.Add(okButton);
            // A multiline text box does not take Return by default, so pressing Enter presses OK
            // even while the text has focus.
            AcceptButton = okButton;
            OkButton = okButton;
        }

        public TextBox MessageTextBox { get; private set; }

        public Button OkButton { get; private set; }
    }

    public class TimeOutDisplayForm : DisplayForm
    {
        public TimeOutDisplayForm()
            : base("Session Timed Out", "Your session with the server has timed out.\r\n\r\nPlease sign in again.")
        {
        }
    }

    public class CouldNotConnectToServerDisplayForm : DisplayForm
    {
        public CouldNotConnectToServerDisplayForm()
            : base("Could Not Connect", "Could not connect to the server.\r\n\r\nPlease check the server is running and try again.")
        {
        }
    }

    public class DisconnectedFromServerDisplayForm : DisplayForm
    {
        public DisconnectedFromServerDisplayForm()
            : base("Disconnected", "The connection to the server has been lost.")
        {
        }
    }

    public class ExceptionDisplayForm : DisplayForm
    {
        public ExceptionDisplayForm(string exceptionMessage)
            : base("Error", exceptionMessage)
        {
        }
    }
}
