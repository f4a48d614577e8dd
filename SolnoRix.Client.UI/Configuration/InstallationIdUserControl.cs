using System;
using System.Drawing;
using System.Windows.Forms;

namespace SolnoRix.Client.UI.Configuration
{
    /// <summary>
    /// Edits the installation identifier: InstallationIdentifier is null while the text is not a
    /// valid identifier, and the reason is shown in InstallationId's own words.
    /// </summary>
    public class InstallationIdUserControl : UserControl
    {
        private readonly TextBox _installationIdTextBox = new TextBox { Location = new Point(150, 5), Width = 300 };
        private readonly Label _validationLabel = new Label { Location = new Point(3, 32), Size = new Size(560, 30), ForeColor = Color.DarkRed };
        private readonly Label _supportLabel = new Label { Location = new Point(3, 62), Size = new Size(560, 18) };
        private string _supportEmailAddress;

        public event EventHandler InstallationIdChanged;

        public InstallationIdUserControl()
        {
            Controls.Add(new Label { Text = "Installation Identifier:", Location = new Point(3, 8), AutoSize = true });
            Controls.AddRange(new Control[] { _installationIdTextBox, _validationLabel, _supportLabel });
            // Every text change re-validates and raises InstallationIdChanged, including changes
            // made by the setter.
            _installationIdTextBox.TextChanged += (sender, e) =>
            {
                ShowValidation();
                InstallationIdChanged?.Invoke(this, EventArgs.Empty);
            };
        }

        public InstallationId InstallationIdentifier
        {
            get
            {
                InstallationId installationId;
                var text = _installationIdTextBox.Text.Trim();
                // Both validation and parsing must pass. Spaces around the text are ignored.
                return InstallationId.ValidateInstallationId(text) == InstallationId.InstallationIdValidationResult.Ok
                       && InstallationId.TryParse(text, out installationId)
                    ? installationId
                    : null;
            }
            set
            {
                _installationIdTextBox.Text = value == null ? string.Empty : value.ToString();
                // Setting the same text raises no TextChanged, so the message is refreshed here as
                // well.
                ShowValidation();
            }
        }

        public string SupportEmailAddress
        {
            get { return _supportEmailAddress; }
            set
            {
                _supportEmailAddress = value;
                // A null address leaves a blank in the sentence.
                _supportLabel.Text = string.Format("Your 'Installation Identifier' is given by {0}.", value);
            }
        }

        internal string ValidationMessage
        {
            get { return _validationLabel.Text; }
        }

        private void ShowValidation()
        {
            _validationLabel.Text = InstallationId.ValidationErrorMessage(InstallationId.ValidateInstallationId(_installationIdTextBox.Text.Trim()));
        }
    }
}
