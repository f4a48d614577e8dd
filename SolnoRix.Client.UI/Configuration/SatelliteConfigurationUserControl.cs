using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using SolnoRix.Client.Satellite;
using SolnoRix.Client.Satellite.Configuration;

namespace SolnoRix.Client.UI.Configuration
{
    /// <summary>
    /// Chooses the satellite terminal type and edits the settings of the chosen type; the values
    /// are checked and written back to SatelliteConfiguration by ReadSatelliteTerminalConfigurationFromUi.
    /// </summary>
    public class SatelliteConfigurationUserControl : UserControl
    {
        /// <summary>
        /// One editable setting has a type whose panel holds it, a reader from the configuration
        /// and a writer of the text back. It may also have a check that returns an error message,
        /// or null when valid.
        /// </summary>
        private sealed class Field
        {
            public TerminalType Type;
            public Control Control;
            public Func<ITerminalConfiguration, object> Read;
            public Action<ITerminalConfiguration, string> Write;
            public Func<string, string> Check;
        }

        private readonly ComboBox _terminalTypeComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(150, 5), Width = 250 };
        private readonly Label _errorLabel = new Label { Dock = DockStyle.Bottom, Height = 36, ForeColor = Color.DarkRed };
        private readonly Dictionary<TerminalType, Panel> _panels = new Dictionary<TerminalType, Panel>();
        private readonly List<Field> _fields = new List<Field>();

        public event EventHandler SatelliteConfigurationChanged;

        public SatelliteConfigurationUserControl()
        {
            Controls.Add(new Label { Text = "Satellite terminal:", Location = new Point(3, 8), AutoSize = true });
            Controls.Add(_terminalTypeComboBox);
            Controls.Add(_errorLabel);
            // Each TerminalType gets one list entry and one hidden panel, in enum order. A type
            // without fields gets an empty panel.
            foreach (TerminalType type in Enum.GetValues(typeof(TerminalType)))
            {
                _terminalTypeComboBox.Items.Add(new TerminalDescription(type));
                var panel = new Panel { Location = new Point(0, 35), Size = new Size(740, 270), Visible = false };
                _panels.Add(type, panel);
                Controls.Add(panel);
            }
            _terminalTypeComboBox.DisplayMember = "Description";
            // Changing the type only switches panels and raises the event. Nothing reaches
            // SatelliteConfiguration before ReadSatelliteTerminalConfigurationFromUi.
            _terminalTypeComboBox.SelectedIndexChanged += (sender, e) =>
            {
                ShowPanelOfChosenType();
                OnChanged();
            };

            var fbb = TerminalType.InmarsatFleetBroadBand;
            // Each writer parses the text, and it runs only after its check has accepted that
            // text. For example, IPAddress.Parse follows a passed TryParse.
            AddText(fbb, "Terminal IP address", c => c.FleetBroadBandIpAddress, (c, v) => c.FleetBroadBandIpAddress = IPAddress.Parse(v), CheckIpAddress);
            AddText(fbb, "Terminal port", c => c.FleetBroadBandIpPort, (c, v) => c.FleetBroadBandIpPort = int.Parse(v), v => CheckNumber(v, 1, 65535));
            // A field with a null check accepts any text, empty included.
            AddText(fbb, "User name", c => c.FleetBroadBandUsername, (c, v) => c.FleetBroadBandUsername = v, null);
            AddText(fbb, "Password", c => c.FleetBroadBandPassword, (c, v) => c.FleetBroadBandPassword = v, null);
            AddText(fbb, "Access point name", c => c.FleetBroadBandAccessPointName, (c, v) => c.FleetBroadBandAccessPointName = v, CheckNotEmpty);
            AddText(fbb, "QoS requested", c => c.FleetBroadBandQosRequested, (c, v) => c.FleetBroadBandQosRequested = v, CheckNotEmpty);
            AddText(fbb, "QoS minimum", c => c.FleetBroadBandQosMinimum, (c, v) => c.FleetBroadBandQosMinimum = v, CheckNotEmpty);
            // The items are the enum names, so the value read back through Convert.ToString
            // selects the matching item.
            AddField(fbb, "Activation command", NewChoice(Enum.GetNames(typeof(PdpContextActivationCommandType))),
                c => c.FleetBroadBandActivationCommandType, (c, v) => c.FleetBroadBandActivationCommandType = (PdpContextActivationCommandType)Enum.Parse(typeof(PdpContextActivationCommandType), v), null);

            var openPort = TerminalType.IridiumOpenPort;
            AddText(openPort, "Terminal IP address", c => c.IridiumOpenportIpAddress, (c, v) => c.IridiumOpenportIpAddress = IPAddress.Parse(v), CheckIpAddress);
            AddText(openPort, "Ping address 1", c => c.IridiumOpenportPingIpAddress1, (c, v) => c.IridiumOpenportPingIpAddress1 = v, CheckNotEmpty);
            AddText(openPort, "Ping address 2", c => c.IridiumOpenportPingIpAddress2, (c, v) => c.IridiumOpenportPingIpAddress2 = v, null);
            AddText(openPort, "Ping retries", c => c.IridiumOpenportPingRetries, (c, v) => c.IridiumOpenportPingRetries = int.Parse(v), v => CheckNumber(v, 1, 100));

            var automatic = TerminalType.AutomaticConnection;
            AddText(automatic, "Ping address 1", c => c.AutomaticConnectionPingIpAddress1, (c, v) => c.AutomaticConnectionPingIpAddress1 = v, CheckNotEmpty);
            AddText(automatic, "Ping address 2", c => c.AutomaticConnectionPingIpAddress2, (c, v) => c.AutomaticConnectionPingIpAddress2 = v, null);
            AddText(automatic, "Ping retries", c => c.AutomaticConnectionPingRetries, (c, v) => c.AutomaticConnectionPingRetries = int.Parse(v), v => CheckNumber(v, 1, 100));

            var ras = TerminalType.RasConnection;
            AddText(ras, "Phone book entry", c => c.RasPhoneBookEntryName, (c, v) => c.RasPhoneBookEntryName = v, CheckNotEmpty);
            // Check boxes travel as "True" or "False": GetValue writes bool.ToString, and SetValue
            // compares with bool.TrueString.
            AddField(ras, "Overwrite entry", new CheckBox(), c => c.RasPhonebookEntryOverwrite, (c, v) => c.RasPhonebookEntryOverwrite = bool.Parse(v), null);
            AddText(ras, "Device type", c => c.RasDeviceType, (c, v) => c.RasDeviceType = v, CheckNotEmpty);
            AddText(ras, "Device name", c => c.RasDeviceName, (c, v) => c.RasDeviceName = v, CheckNotEmpty);
            AddText(ras, "Dial string", c => c.RasDialString, (c, v) => c.RasDialString = v, null);
            AddText(ras, "User name", c => c.RasUsername, (c, v) => c.RasUsername = v, null);
            AddText(ras, "Password", c => c.RasPassword, (c, v) => c.RasPassword = v, null);
            AddText(ras, "Domain", c => c.RasDomain, (c, v) => c.RasDomain = v, null);
            AddField(ras, "Log statistics", new CheckBox(), c => c.RasLogStatistics, (c, v) => c.RasLogStatistics = bool.Parse(v), null);
        }

        public ITerminalConfiguration SatelliteConfiguration { get; set; }

        internal string ErrorMessage
        {
            get { return _errorLabel.Text; }
        }

        public void RefreshSatelliteTerminalConfigurationDisplay()
        {
            if (SatelliteConfiguration == null)
            {
                return;
            }
            // When no item matches the type, nothing is selected and no panel shows.
            var type = SatelliteConfiguration.SatelliteTerminalType;
            _terminalTypeComboBox.SelectedItem = _terminalTypeComboBox.Items.Cast<TerminalDescription>().FirstOrDefault(d => d.Type == type);
            // Fields of every type are loaded, not only the chosen one's, so switching the type
            // shows the stored values.
            foreach (var field in _fields)
            {
                object value;
                // A reader that throws leaves its field empty instead of stopping the refresh.
                try
                {
                    value = field.Read(SatelliteConfiguration);
                }
                catch (Exception)
                {
                    value = null;
                }
                SetValue(field.Control, Convert.ToString(value));
            }
            _errorLabel.Text = string.Empty;
            ShowPanelOfChosenType();
        }

        /// <summary>
        /// Writes the chosen type and its settings to SatelliteConfiguration; false, with the
        /// reason shown, when a value is not valid.
        /// </summary>
        public bool ReadSatelliteTerminalConfigurationFromUi()
        {
            var chosen = _terminalTypeComboBox.SelectedItem as TerminalDescription;
            if (chosen == null)
            {
                _errorLabel.Text = "Choose a satellite terminal type.";
                return false;
            }
            // Only the chosen type's fields are checked and written. Values of other types stay as
            // they were.
            var fields = _fields.Where(f => f.Type == chosen.Type).ToList();
            // All checks run before any write, so an invalid value leaves SatelliteConfiguration
            // unchanged. The first failing field gets the focus, and its label begins the message.
            foreach (var field in fields.Where(f => f.Check != null))
            {
                var error = field.Check(GetValue(field.Control));
                if (error != null)
                {
                    _errorLabel.Text = string.Format("{0}: {1}", field.Control.Tag, error);
                    field.Control.Focus();
                    return false;
                }
            }
            SatelliteConfiguration.SatelliteTerminalType = chosen.Type;
            foreach (var field in fields)
            {
                field.Write(SatelliteConfiguration, GetValue(field.Control));
            }
            _errorLabel.Text = string.Empty;
            return true;
        }

        private void ShowPanelOfChosenType()
        {
            var chosen = _terminalTypeComboBox.SelectedItem as TerminalDescription;
            foreach (var panel in _panels)
            {
                panel.Value.Visible = chosen != null && panel.Key == chosen.Type;
            }
        }

        private void OnChanged()
        {
            SatelliteConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }

        private void AddText(TerminalType type, string label, Func<ITerminalConfiguration, object> read, Action<ITerminalConfiguration, string> write, Func<string, string> check)
        {
            AddField(type, label, new TextBox { Width = 250 }, read, write, check);
        }

        private void AddField(TerminalType type, string label, Control control, Func<ITerminalConfiguration, object> read, Action<ITerminalConfiguration, string> write, Func<string, string> check)
        {
            var panel = _panels[type];
            // Each field adds a label and a control, so half the count is the row index. The third
            // field, for example, finds 4 controls and sits at 5 + 2 × 28 = 61.
            var top = 5 + panel.Controls.Count / 2 * 28;
            panel.Controls.Add(new Label { Text = label + ":", Location = new Point(3, top + 3), AutoSize = true });
            control.Location = new Point(150, top);
            // The label kept in Tag names the field in error messages.
            control.Tag = label;
            control.TextChanged += (sender, e) => OnChanged();
            var checkBox = control as CheckBox;
            if (checkBox != null)
            {
                // Toggling a check box does not raise TextChanged, so CheckedChanged reports it.
                checkBox.CheckedChanged += (sender, e) => OnChanged();
            }
            panel.Controls.Add(control);
            _fields.Add(new Field { Type = type, Control = control, Read = read, Write = write, Check = check });
        }

        private static ComboBox NewChoice(string[] values)
        {
            var comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 250 };
            comboBox.Items.AddRange(values);
            return comboBox;
        }

        private static string GetValue(Control control)
        {
            var checkBox = control as CheckBox;
            // Text is trimmed, so surrounding spaces never reach the checks or the configuration.
            return checkBox != null ? checkBox.Checked.ToString() : control.Text.Trim();
        }

        private static void SetValue(Control control, string value)
        {
            var checkBox = control as CheckBox;
            if (checkBox != null)
            {
                checkBox.Checked = string.Equals(value, bool.TrueString, StringComparison.OrdinalIgnoreCase);
                return;
            }
            var comboBox = control as ComboBox;
            if (comboBox != null)
            {
                comboBox.SelectedItem = value;
                return;
            }
            control.Text = value;
        }

        private static string CheckNotEmpty(string value)
        {
            // Values arrive trimmed, so text of spaces only counts as empty.
            return value.Length == 0 ? "a value is needed." : null;
        }

        private static string CheckIpAddress(string value)
        {
            IPAddress address;
            return IPAddress.TryParse(value, out address) ? null : "not a valid IP address, e.g. 127.0.0.1.";
        }

        private static string CheckNumber(string value, int minimum, int maximum)
        {
            int number;
            // Non-numeric and out-of-range text get the same message. A port of "0", for example,
            // gives "must be a whole number from 1 to 65535."
            return int.TryParse(value, out number) && number >= minimum && number <= maximum
                ? null
                : string.Format("must be a whole number from {0} to {1}.", minimum, maximum);
        }
    }
}
