/*
 * Edits the automatic file transfer settings: incoming rules matched by email sender and subject,
 * outgoing rules by folder and file pattern, and the timer for outgoing file checks. The
 * constructor reads the working settings file, creating it first if it is missing, then fills both
 * list views; each row keeps the configuration object itself in its Tag. The add, edit and delete
 * handlers change that in-memory configuration directly and set ChangesMade. This form writes the
 * file only in SaveSettingsToConfigFile, which also copies the timer controls into the
 * configuration. Closing while ChangesMade is set asks the user before the edits are dropped.
 */
using System;
using System.Windows.Forms;
using NLog;
using SolnoRix.Client.AutoFileTransfer.Configuration;
using SolnoRix.Client.MailServer.Configuration;
using SolnoRix.Client.UI;

namespace SolnoRix.Client.MailServer.Options
{
    public partial class AftSettingsForm : Form
    {
        /// <summary>
        /// One logger shared by every instance of the form; it records where the settings file is
        /// read from, whether it had to be created, and each save.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Holds the loaded settings for the life of the form. Every list row's Tag points into its
        /// configuration lists, so edits made through the rows change this object. If reading fails
        /// it stays null.
        /// </summary>
        private AutoFileTransferSettings _aftSettings;

        /// <summary>
        /// Constructor
        /// </summary>
        public AftSettingsForm()
        {
            // Required for Windows Form Designer support
            InitializeComponent();
            // The title is set in the Load handler, so it replaces the designer's fixed caption
            // just before the form is first shown.
            Load += AftSettingsFormLoad;
            // The dialog always opens on the incoming rules tab, whichever tab was showing when a
            // previous instance closed.
            tabControl1.SelectedTab = incomingTabPage;
            // Reading must come before filling the UI, because LoadSettingsIntoUi reads everything
            // from _aftSettings.
            ReadConfigurationSettingsForAutoFileTransfer();
            // The lists and timer controls are filled in the constructor, before the form is
            // shown, so the user never sees them empty.
            LoadSettingsIntoUi();
            // Starts with no pending edits, so closing an untouched dialog does not ask about
            // losing changes.
            ChangesMade = false;
        }

        private void AftSettingsFormLoad(object sender, EventArgs e)
        {
            // The format string comes from application settings and takes the application title as
            // its single argument.
            Text = String.Format(Properties.Settings.Default.AftSettingsFormText,
                                 Properties.Settings.Default.ApplicationTitle);
        }

        /// <summary>
        /// Flag to indicate if any changes have been made.
        /// </summary>
        private bool ChangesMade { get; set; }

        /// <summary>
        /// Read in the data from the configuration.
        /// </summary>
        private void ReadConfigurationSettingsForAutoFileTransfer()
        {
            // Any failure is shown to the user rather than thrown from the constructor.
            // _aftSettings then stays null, so LoadSettingsIntoUi fails next and shows its own
            // error.
            try
            {
                // The settings live in one working file whose location is fixed by
                // AutoFileTransferSettings.
                var workingSettingsFile = AutoFileTransferSettings.WorkingSettingsFile;

                if (!workingSettingsFile.Exists)
                {
                    // A missing file is logged and then created, so a first run still opens the
                    // form with a file to load.
                    Logger.Info("AFT settings file does not exist: {0}",
                        workingSettingsFile.FullName);
                    AutoFileTransferSettings.CreateWorkingSettingsFile();
                    // FileInfo caches the file's state, so Refresh is needed for the object to see
                    // the newly created file.
                    workingSettingsFile.Refresh();
                    Logger.Info("Created AFT settings file: {0}",
                        workingSettingsFile.FullName);
                }
                Logger.Info("Loading AFT settings from: {0}",
                    workingSettingsFile.FullName);
                // Parses the file into the object that the whole form edits.
                _aftSettings =
                    new AutoFileTransferSettings(
                        workingSettingsFile.FullName);
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Load the settings read from the config file into the UI.
        /// </summary>
        private void LoadSettingsIntoUi()
        {
            // A failure partway through leaves whatever rows were already added; the error is
            // shown and the form still opens.
            try
            {
                // Each incoming rule becomes one row, in the order the configuration lists them.
                foreach (IncomingFile setting in _aftSettings.AftConfiguration.IncomingFileTransfer)
                {
                    AddIncomingFileToList(setting);
                }

                // The stored interval is in seconds, matching the "(seconds)" label beside the
                // control.
                var interval = _aftSettings.AftConfiguration.OutgoingFileTransfer.interval;
                // Assigning a value outside Minimum..Maximum to a NumericUpDown throws, so the
                // stored value is clamped into the designer's 30..600 range first. For example 10
                // becomes 30, 900 becomes 600, and 60 is kept. The clamped value reaches the file
                // only if the user saves.
                if (interval > outgoingTimerIntervalNumericUpDown.Maximum)
                {
                    interval = (int) outgoingTimerIntervalNumericUpDown.Maximum;
                }
                if (interval < outgoingTimerIntervalNumericUpDown.Minimum)
                {
                    interval = (int) outgoingTimerIntervalNumericUpDown.Minimum;
                }
                outgoingTimerIntervalNumericUpDown.Value = interval;
                // The checkbox shows whether timer checks for outgoing files are switched on.
                outgoingFileCheckEnabledCheckBox.Checked = _aftSettings.AftConfiguration.OutgoingFileTransfer.enabled;

                // Each outgoing rule becomes one row.
                foreach (OutgoingFile  setting in _aftSettings.AftConfiguration.OutgoingFileTransfer.OutgoingFiles)
                {
                    AddOutgoingFileToList(setting);                    
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Builds one incoming row; the cells follow the column order Description, Email Sender,
        /// Email Subject. The Tag keeps the same IncomingFile reference that sits in the
        /// configuration list, which is what lets edit and delete act on the stored rule.
        /// </summary>
        private void AddIncomingFileToList(IncomingFile setting)
        { 
                var lvi = new ListViewItem(setting.name);
                lvi.SubItems.Add(setting.from);
                lvi.SubItems.Add(setting.subject);
                lvi.Tag = setting;
                incomingListView.Items.Add(lvi);
        }

        /// <summary>
        /// Same as the incoming case, with cells Description, Folder, File Pattern. The Tag holds
        /// the OutgoingFile from the configuration list.
        /// </summary>
        private void AddOutgoingFileToList(OutgoingFile setting)
        {
            var lvi = new ListViewItem();
            lvi.Text = setting.name;
            lvi.SubItems.Add(setting.folder);
            lvi.SubItems.Add(setting.pattern);
            lvi.Tag = setting;
            outgoingListView.Items.Add(lvi);
        }

        /// <summary>
        /// Returns true only when the file was written. The rule lists need no copying here because
        /// the handlers already changed them in place; only the two timer controls are read back.
        /// </summary>
        private bool SaveSettingsToConfigFile()
        {
            try
            {
                Logger.Info("Saving settings to file.");
                _aftSettings.AftConfiguration.OutgoingFileTransfer.enabled =
                    outgoingFileCheckEnabledCheckBox.Checked;
                // The control's decimal value fits in an int because it is bounded to 30..600.
                _aftSettings.AftConfiguration.OutgoingFileTransfer.interval =
                    (int)outgoingTimerIntervalNumericUpDown.Value;

                _aftSettings.Save();
                // Cleared only after a successful write, so that the Close in ApplyButtonClick
                // does not raise the unsaved-changes prompt.
                ChangesMade = false;
                Logger.Info("Saved settings to file.");
                return true;
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
            // Reached only after an exception has been shown; the caller then keeps the form open
            // and the edits stay pending.
            return false;
        }

        /// <summary>
        /// Prevent form closure if not needed.
        /// </summary>
        /// <param name="sender">The signal source.</param>
        /// <param name="e">Event arguments.</param>
        private void AftSettingsFormFormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs for every way of closing: Save after a successful write, Cancel, Escape through
            // CancelButton, and the title bar close box.
            try
            {
                if (ChangesMade)
                {
                    // OK lets the close go ahead and discards the in-memory edits; Cancel keeps
                    // the form open.
                    if (MessageBox.Show("Your changes to the settings will be lost.  Exit without saving changes?",
                                        "Exit without saving changes?", MessageBoxButtons.OKCancel) ==
                        DialogResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Add a new incoming rule.
        /// </summary>
        /// <param name="sender">The signal source.</param>
        /// <param name="e">Event arguments.</param>
        private void IncomingAddButtonClick(object sender, EventArgs e)
        {
            try
            {
                // The new rule starts enabled. It joins the configuration only if the dialog
                // returns OK, otherwise it is discarded.
                var newSetting = new IncomingFile {enabled = true};
                var frm = new AftIncomingSettingsForm(newSetting);
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    _aftSettings.AftConfiguration.IncomingFileTransfer.Add(newSetting);
                    AddIncomingFileToList(newSetting);
                    ChangesMade = true;
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Edit the selected incoming rule.
        /// </summary>
        /// <param name="sender">The signal sender.</param>
        /// <param name="e">Event parameters.</param>
        private void IncomingEditButtonClick(object sender, EventArgs e)
        {
            try
            {
                if (incomingListView.SelectedItems.Count > 0)
                {
                    // The selection is checked here only to show a message;
                    // EditSelectedIncomingRule checks it again because double-click also calls it.
                    EditSelectedIncomingRule();
                }
                else
                {
                    MessageBox.Show("Please select an item to edit.", "Edit Item");
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Edit the selectd incoming rule.
        /// </summary>
        private void EditSelectedIncomingRule()
        {
            try
            {
                if (incomingListView.SelectedItems.Count > 0)
                {
                    // MultiSelect is off, so there is at most one selected item.
                    var lvi = incomingListView.SelectedItems[0];
                    var incomingFile = (IncomingFile) lvi.Tag;
                    // The dialog gets the stored rule itself, not a copy.
                    var frm = new AftIncomingSettingsForm(incomingFile);
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        // The row is refreshed from the rule only on OK. SubItems[0] is the row's
                        // own text, the Description column.
                        lvi.SubItems[0].Text = incomingFile.name;
                        lvi.SubItems[1].Text = incomingFile.from;
                        lvi.SubItems[2].Text = incomingFile.subject;
                        ChangesMade = true;
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Edit the rule for the doubule-clicked entry.
        /// </summary>
        /// <param name="sender">The signal sender.</param>
        /// <param name="e">The event parameters.</param>
        private void IncomingListViewDoubleClick(object sender, EventArgs e)
        {
            try
            {
                // Uses the same path as the Edit button; with nothing selected the call does
                // nothing.
                EditSelectedIncomingRule();
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Delete the selected item.
        /// </summary>
        /// <param name="sender">The signal sender.</param>
        /// <param name="e">The event parameters.</param>
        private void IncomingDeleteButtonClick(object sender, EventArgs e)
        {
            try
            {
                if (incomingListView.SelectedItems.Count > 0)
                {
                    var lvi = incomingListView.SelectedItems[0];
                    var incomingFile = (IncomingFile) lvi.Tag;
                    if (MessageBox.Show(String.Format("Delete '{0}' ?", incomingFile.name),
                                        "Delete Item",
                                        MessageBoxButtons.OKCancel) == DialogResult.OK)
                    {
                        // The row and the configuration entry are removed together, so the list
                        // stays in step with what Save will write.
                        incomingListView.Items.Remove(lvi);
                        _aftSettings.AftConfiguration.IncomingFileTransfer.Remove(incomingFile);
                        ChangesMade = true;
                    }
                }
                else
                {
                    MessageBox.Show("Please select an item to delete.", "Delete Item");
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Add a new outgoing rule.
        /// </summary>
        /// <param name="sender">The signal sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OutgoingAddButtonClick(object sender, EventArgs e)
        {
            try
            {
                // The new rule starts enabled and is kept only if the dialog returns OK.
                var newSetting = new OutgoingFile() {enabled = true};
                var frm = new AftOutgoingSettingsForm(newSetting);
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    _aftSettings.AftConfiguration.OutgoingFileTransfer.OutgoingFiles.Add(newSetting);
                    AddOutgoingFileToList(newSetting);
                    ChangesMade = true;
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Edit the selected rule.
        /// </summary>
        /// <param name="sender">The signal sender.</param>
        /// <param name="e">Event parameters.</param>
        private void OutgoingEditButtonClick(object sender, EventArgs e)
        {
            try
            {
                if (outgoingListView.SelectedItems.Count > 0)
                {
                    // As with incoming rules, the selection is checked here only to show a
                    // message.
                    EditSelectedOutgoingRule();
                }
                else
                {
                    MessageBox.Show("Please select an item to edit.", "Edit Item");
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Edit the selected rule.
        /// </summary>
        private void EditSelectedOutgoingRule()
        {
            try
            {
                if (outgoingListView.SelectedItems.Count > 0)
                {
                    // MultiSelect is off, so this is the only selected row.
                    var lvi = outgoingListView.SelectedItems[0];
                    var outgoingFile  = (OutgoingFile) lvi.Tag;
                    var frm = new AftOutgoingSettingsForm(outgoingFile);
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        // The row is refreshed only on OK, with cells in the order name, folder,
                        // pattern.
                        lvi.SubItems[0].Text = outgoingFile.name;
                        lvi.SubItems[1].Text = outgoingFile.folder;
                        lvi.SubItems[2].Text = outgoingFile.pattern;
                        ChangesMade = true;
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Edit the rule for the doubule-clicked entry.
        /// </summary>
        /// <param name="sender">The signal sender.</param>
        /// <param name="e">The event parameters.</param>
        private void OutgoingListViewDoubleClick(object sender, EventArgs e)
        {
            try
            {
                // A double-click with no selection does nothing.
                EditSelectedOutgoingRule();
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Delete the selected item.
        /// </summary>
        /// <param name="sender">The signal sender.</param>
        /// <param name="e">The event parameters.</param>
        private void OutgoingDeleteButtonClick(object sender, EventArgs e)
        {
            try
            {
                if (outgoingListView.SelectedItems.Count > 0)
                {
                    var lvi = outgoingListView.SelectedItems[0];
                    var outgoingFile = (OutgoingFile) lvi.Tag;
                    if (MessageBox.Show(String.Format("Delete '{0}' ?", outgoingFile.name),
                                        "Delete Item",
                                        MessageBoxButtons.OKCancel) == DialogResult.OK)
                    {
                        // The row and the configuration entry are removed together.
                        outgoingListView.Items.Remove(lvi);
                        _aftSettings.AftConfiguration.OutgoingFileTransfer.OutgoingFiles.Remove(outgoingFile);
                        ChangesMade = true;
                    }
                }
                else
                {
                    MessageBox.Show("Please select an item to delete.", "Delete Item");
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Save the file transfer settings and close the dialog.
        /// </summary>
        /// <param name="sender">The signal source.</param>
        /// <param name="e">Event arguments.</param>
        private void ApplyButtonClick(object sender, EventArgs e)
        {
            try
            {
                // The form closes only after a successful write; after a failure it stays open
                // with the edits still pending.
                if (SaveSettingsToConfigFile())
                {
                    Close();
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Close dialog without saving settings.
        /// </summary>
        /// <param name="sender">The signal source.</param>
        /// <param name="e">Event arguments.</param>
        private void CancelButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Goes through the FormClosing handler, which asks before discarding pending edits
                // and can keep the form open.
                Close();
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }
    }
}
