/*
 * Drives the mail server options window and the automatic file transfer rule dialogs through their
 * private controls. Each test starts from the shipped initial settings file copied over the
 * working settings file, then opens a fresh OptionsForm. Tests set controls found by reflection
 * and click buttons, and saved values are read back from the file with a new MailServerSettings.
 * Most actions on the form go through UiTestUtil.OnForm, and Dispose clears the form's change flag
 * before closing it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SolnoRix.Client.AutoFileTransfer.Configuration;
using SolnoRix.Client.MailServer.Configuration;
using SolnoRix.Client.MailServer.Options;
using SolnoRix.Client.Satellite;
using SolnoRix.Client.Satellite.Configuration;
using SolnoRix.Client.UI.Configuration;
using SolnoRix.Configuration;
using Xunit;

namespace SolnoRix.Tests
{
    public class OptionsTests : IDisposable
    {
        private readonly string _settingsFile;
        private readonly OptionsForm _form;

        public OptionsTests()
        {
            // No mail service is found from the tests, so Apply saves without restarting one.
            System.ServiceProcess.ServiceController.Folder = TestUtil.NewTempFolder().FullName;
            var dataFolder = new MailServerDataFolder().DataFolder;
            _settingsFile = Path.Combine(dataFolder.FullName, MailServerSettings.WorkingSettingsFileName);
            // The working settings file is replaced by the shipped initial one, so each test
            // starts from the same values.
            TestUtil.CopyShippedFile(MailServerSettings.InitialSettingsFileName, _settingsFile);
            _form = UiTestUtil.ShowForm(() => new OptionsForm());
        }

        public void Dispose()
        {
            UiTestUtil.OnForm(_form, () =>
            {
                // ChangesMade is private, so it is cleared by reflection. The form then closes as
                // if nothing were left unsaved.
                typeof(OptionsForm).GetProperty("ChangesMade", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_form, false);
                _form.Close();
            });
        }

        /// <summary>
        /// Reads a private instance field of the form by name. A wrong name makes GetField return
        /// null, and the GetValue call then throws.
        /// </summary>
        private T Field<T>(string name)
        {
            return (T)typeof(OptionsForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form);
        }

        /// <summary>
        /// Does the same for any object. It is used for the private controls inside the form's user
        /// controls.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Sets the text box, then calls the handler whose name is the field name with its first
        /// letter upper-cased plus "Validating", e.g. pop3PortTextBox gives
        /// Pop3PortTextBoxValidating. It returns the error the handler set on errorProvider1, which
        /// is empty when the text is valid.
        /// </summary>
        private string Validate(string textBoxName, string text)
        {
            return UiTestUtil.OnForm(_form, () =>
            {
                var textBox = Field<TextBox>(textBoxName);
                textBox.Text = text;
                typeof(OptionsForm).GetMethod(char.ToUpper(textBoxName[0]) + textBoxName.Substring(1) + "Validating", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(_form, new object[] { textBox, new System.ComponentModel.CancelEventArgs() });
                return Field<ErrorProvider>("errorProvider1").GetError(textBox);
            });
        }

        /// <summary>
        /// Apply must write each edited value, including the satellite terminal type, to the
        /// working settings file. The file is read back with a fresh settings object rather than
        /// through the form.
        /// </summary>
        [Fact]
        public void ApplySavesEverySettingToMailServerConfig()
        {
            var installation = Guid.NewGuid();
            UiTestUtil.OnForm(_form, () =>
            {
                Field<InstallationIdUserControl>("installationIdUserControl1").InstallationIdentifier = new InstallationId(installation);
                Field<TextBox>("pop3PortTextBox").Text = "1110";
                Field<TextBox>("smtpPortTextBox").Text = "2525";
                Field<TextBox>("transferTimesTextBox").Text = "06:00,18:30";
                var satellite = Field<SatelliteConfigurationUserControl>("satelliteConfigurationUserControl1");
                var chooser = Field<ComboBox>(satellite, "_terminalTypeComboBox");
                // The items are TerminalDescription objects, so the one for the wanted
                // TerminalType is picked by its Type.
                chooser.SelectedItem = chooser.Items.Cast<TerminalDescription>().Single(d => d.Type == TerminalType.InmarsatFleetBroadBand);
                UiTestUtil.Click(Field<Button>("applyButton"));
            });

            // Save Change(s) leaves the window open, with no Cancel result for a modal caller.
            Assert.Equal(DialogResult.None, UiTestUtil.OnForm(_form, () => _form.DialogResult));
            var saved = new MailServerSettings(new ConfigurationReaderWriter(_settingsFile));
            Assert.Equal(installation, saved.InstallationIdentifier.Guid);
            Assert.Equal(1110, saved.LocalPop3Port);
            Assert.Equal(2525, saved.LocalSmtpPort);
            Assert.Equal("06:00,18:30", saved.TransferTimesGmt);
            Assert.Equal(TerminalType.InmarsatFleetBroadBand, saved.SatelliteConfiguration.SatelliteTerminalType);
            // The test never sets this port, yet the saved FleetBroadBand configuration must carry
            // this value.
            Assert.Equal(5454, saved.SatelliteConfiguration.FleetBroadBandIpPort);
        }

        /// <summary>
        /// A port of 0 and a time with a one-digit hour both fail validation, so Apply keeps the
        /// earlier values: the POP3 port stays 110 and the time text is not saved.
        /// </summary>
        [Fact]
        public void ApplySavesNoPortOrTimeThatFailsValidation()
        {
            UiTestUtil.OnForm(_form, () =>
            {
                Field<InstallationIdUserControl>("installationIdUserControl1").InstallationIdentifier = new InstallationId(Guid.NewGuid());
                Field<TextBox>("pop3PortTextBox").Text = "0";
                Field<TextBox>("transferTimesTextBox").Text = "6:00";
                UiTestUtil.Click(Field<Button>("applyButton"));
            });

            var saved = new MailServerSettings(new ConfigurationReaderWriter(_settingsFile));
            Assert.Equal(110, saved.LocalPop3Port);
            Assert.NotEqual("6:00", saved.TransferTimesGmt);
        }

        [Fact]
        public void PortsTimesAndIdentifierAreValidated()
        {
            Assert.Contains("whole number", Validate("pop3PortTextBox", "abc"));
            Assert.Contains("greater than zero", Validate("smtpPortTextBox", "0"));
            Assert.Equal("", Validate("smtpPortTextBox", "25"));
            // Times are split at commas and trimmed, and each must have a two-digit hour. The
            // error names 6:00 without the space that came before it.
            Assert.Contains("'6:00' is not a valid time", Validate("transferTimesTextBox", "06:00, 6:00"));
            Assert.Equal("", Validate("transferTimesTextBox", "06:00,18:00"));

            // The reset button puts the ports back, with POP3 at 110.
            UiTestUtil.OnForm(_form, () => UiTestUtil.Click(Field<Button>("resetSmtpPop3PortsButton")));
            Assert.Equal("110", UiTestUtil.OnForm(_form, () => Field<TextBox>("pop3PortTextBox").Text));

            var identifier = Field<InstallationIdUserControl>("installationIdUserControl1");
            // Text that is not a Guid gives no InstallationIdentifier and a format message. The
            // all-zero Guid gives the not-set message instead.
            UiTestUtil.OnForm(_form, () => Field<TextBox>(identifier, "_installationIdTextBox").Text = "not-a-guid");
            Assert.Null(UiTestUtil.OnForm(_form, () => identifier.InstallationIdentifier));
            Assert.Contains("not in the correct format", UiTestUtil.OnForm(_form, () => identifier.ValidationMessage));
            UiTestUtil.OnForm(_form, () => Field<TextBox>(identifier, "_installationIdTextBox").Text = Guid.Empty.ToString());
            Assert.Contains("has not been set", UiTestUtil.OnForm(_form, () => identifier.ValidationMessage));

            var satellite = Field<SatelliteConfigurationUserControl>("satelliteConfigurationUserControl1");
            // Chooses the Iridium OpenPort terminal and fills the first text box of its panel,
            // found through _panels, with text that is not an IP address. Reading the panel back
            // returns false and leaves the reason in ErrorMessage.
            var refused = UiTestUtil.OnForm(_form, () =>
            {
                var chooser = Field<ComboBox>(satellite, "_terminalTypeComboBox");
                chooser.SelectedItem = chooser.Items.Cast<TerminalDescription>().Single(d => d.Type == TerminalType.IridiumOpenPort);
                var panels = Field<System.Collections.Generic.Dictionary<TerminalType, Panel>>(satellite, "_panels");
                panels[TerminalType.IridiumOpenPort].Controls.OfType<TextBox>().First().Text = "not-an-address";
                return satellite.ReadSatelliteTerminalConfigurationFromUi();
            });
            Assert.False(refused);
            Assert.Contains("not a valid IP address", UiTestUtil.OnForm(_form, () => satellite.ErrorMessage));
        }

        /// <summary>
        /// The dialogs are created without being shown. With the name, sender and subject set, the
        /// incoming rule's OK stays disabled until the folder is filled. The outgoing rule's OK
        /// also needs the To address. Clicking OK copies the fields into the rule object, and an
        /// outgoing rule with no pattern entered gets *.*.
        /// </summary>
        [Fact]
        public void AftRuleDialogsRefuseAnIncompleteRule()
        {
            var incoming = new IncomingFile { name = "charts" };
            var inDialog = new AftIncomingSettingsForm(incoming);
            Assert.False(inDialog.OkButton.Enabled);
            inDialog.FromTextBox.Text = "shore.example";
            inDialog.SubjectTextBox.Text = "Chart*";
            Assert.False(inDialog.OkButton.Enabled);
            inDialog.FolderTextBox.Text = "/tmp/charts";
            Assert.True(inDialog.OkButton.Enabled);
            UiTestUtil.Click(inDialog.OkButton);
            Assert.Equal("/tmp/charts", incoming.folder);
            Assert.Equal("shore.example", incoming.from);

            var outgoing = new OutgoingFile();
            var outDialog = new AftOutgoingSettingsForm(outgoing);
            outDialog.NameTextBox.Text = "reports";
            outDialog.FolderTextBox.Text = "/tmp/reports";
            outDialog.FromTextBox.Text = "alice@ship.example";
            Assert.False(outDialog.OkButton.Enabled);
            outDialog.ToTextBox.Text = "office@shore.example";
            Assert.True(outDialog.OkButton.Enabled);
            outDialog.BatchCheckBox.Checked = true;
            UiTestUtil.Click(outDialog.OkButton);
            Assert.Equal("office@shore.example", outgoing.to);
            Assert.Equal("*.*", outgoing.pattern);
            Assert.True(outgoing.batch);
        }
    }
}
