/*
 * Lets the user edit the mail server's settings file, open its log files and data folder, clear
 * cached data and restart the Windows service named below. On load it sets up file logging, reads
 * the settings into the controls, then wires the control events, so filling the controls at first
 * load does not count as an edit. Edits set ChangesMade, which enables the Reset and Save buttons
 * and makes closing ask for confirmation. Saving validates the fields, writes them through
 * _mailServerSettings, clears ChangesMade and then restarts the service.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using SolnoRix.Client.UI;
using System.ComponentModel;
using SolnoRix.Client.AutoFileTransfer.Configuration;
using SolnoRix.Diagnostics;
using SolnoRix.Client.MailServer.Configuration;
using SolnoRix.Configuration;
using SolnoRix.ServiceProcess;
using NLog;
using SolnoRix.Client.UI.Configuration;
using Log = SolnoRix.Diagnostics.Log;
using LogLevel = NLog.LogLevel;

namespace SolnoRix.Client.MailServer.Options
{
    public partial class OptionsForm : Form
    {
        /// <summary>
        /// Class logger; its output reaches the options log file only after InitialiseLogging has
        /// added that file as a target.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Windows service name given to ServiceProcessHelper by both the restart and the
        /// clear-cache paths.
        /// </summary>
        private const string MailServiceName = "SolnoRixMailServer";
        /// <summary>
        /// Settings object created by LoadSettingsFromConfigFile; SaveSettingsToConfigFile copies
        /// control values into it and calls Save. It stays null if loading failed before it was
        /// built, so a later save throws and its catch returns false.
        /// </summary>
        private MailServerSettings _mailServerSettings;
        /// <summary>
        /// Backing field for ChangesMade; set it through the property so the Reset and Save buttons
        /// follow it.
        /// </summary>
        private bool _changesMade;
        /// <summary>
        /// The three log FileInfo fields are built once by
        /// InitialiseLocalDataFolderAndLogFileLinkLabels and reused by the link click handlers.
        /// </summary>
        private FileInfo _adminGuiLogFile;
        private FileInfo _optionsWindowLogFile;
        private FileInfo _mailServerLogFile;
        /// <summary>
        /// The single open automatic file transfer window, or null when none is open; reset to null
        /// by its FormClosed handler.
        /// </summary>
        private AftSettingsForm _aftSettingsWindow;

        public OptionsForm()
        {
            InitializeComponent();

            // Only Load and FormClosing are subscribed here; all other handlers are attached in
            // OptionsFormLoad after the settings are loaded.
            Load += OptionsFormLoad;
            FormClosing += OptionsFormFormClosing;
        }

        private void OptionsFormLoad(Object sender, EventArgs e)
        {
            try
            {
                // Runs first so that the Logger.Info calls inside LoadSettingsFromConfigFile
                // already go to the options log file.
                InitialiseLogging();

                Text = String.Format(Properties.Settings.Default.OptionsFormText, Properties.Settings.Default.ApplicationTitle);
                installationIdUserControl1.SupportEmailAddress = Properties.Settings.Default.SupportEmailAddress;

                //Initialise window height
                Height = MinimumSize.Height;
                // The General tab is selected so the form always opens on the ports and transfer
                // times.
                tabControl1.SelectedTab = generalTabPage;

                // This runs before the TextChanged handlers below are attached, so filling the
                // text boxes here does not set ChangesMade.
                LoadSettingsFromConfigFile();

                cancelButton.Click += CancelButtonClick;
                okButton.Click += OkButtonClick;
                applyButton.Click += ApplyButtonClick;
                resetButton.Click += ResetButtonClick;
                resetSmtpPop3PortsButton.Click += ResetSmtpPop3PortsButtonClick;
                clearCacheButton.Click += ClearCacheButtonClick;

                installationIdUserControl1.InstallationIdChanged += InstallationIdChanged;
                satelliteConfigurationUserControl1.SatelliteConfigurationChanged += SatelliteConfigurationUserControl1SatelliteConfigurationChanged;
                pop3PortTextBox.TextChanged += Pop3PortTextBoxTextChanged;
                smtpPortTextBox.TextChanged += SmtpPortTextBoxTextChanged;
                transferTimesTextBox.TextChanged += TransferTimesTextBoxTextChanged;

                pop3PortTextBox.Validating += Pop3PortTextBoxValidating;
                smtpPortTextBox.Validating += SmtpPortTextBoxValidating;
                transferTimesTextBox.Validating += TransferTimesTextBoxValidating;

                // All three check boxes share one handler that recomputes the Clear Cache button
                // state from all of them.
                clearCacheMailStoreCheckBox.CheckedChanged += ClearCacheCheckBoxChanged;
                clearCacheDatabaseCheckBox.CheckedChanged += ClearCacheCheckBoxChanged;
                clearCacheZipFilesCheckBox.CheckedChanged += ClearCacheCheckBoxChanged;

                mailServerLogFileLinkLabel.Click += MailServerLogFileLinkLabelClick;
                optionsWindowLogFileLinkLabel.Click += OptionsWindowLogFileLinkLabelClick;
                adminGuiLogFileLinkLabel.Click += AdminGuiLogFileLinkLabelClick;

                localDataFolderLinkLabel.Click += LocalDataFolderLinkLabelClick;
                InitialiseLocalDataFolderAndLogFileLinkLabels();
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Enables Clear Cache when at least one of the three boxes is checked; with all three
        /// unchecked the button is disabled. The designer starts the ZIP and database boxes
        /// checked, so the button starts enabled.
        /// </summary>
        private void ClearCacheCheckBoxChanged(object sender, EventArgs e)
        {
            try
            {
                var clearCacheIsEnabled = clearCacheMailStoreCheckBox.Checked;
                clearCacheIsEnabled |= clearCacheDatabaseCheckBox.Checked;
                clearCacheIsEnabled |= clearCacheZipFilesCheckBox.Checked;
                clearCacheButton.Enabled = clearCacheIsEnabled;
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        private void SatelliteConfigurationUserControl1SatelliteConfigurationChanged(object sender, EventArgs e)
        {
            ChangesMade = true;
        }

        private void InstallationIdChanged(object sender, EventArgs e)
        {
            ChangesMade = true;
        }

        private void TransferTimesTextBoxTextChanged(Object sender, EventArgs e)
        {
            ChangesMade = true;
        }

        private void SmtpPortTextBoxTextChanged(Object sender, EventArgs e)
        {
            ChangesMade = true;
        }

        private void Pop3PortTextBoxTextChanged(Object sender, EventArgs e)
        {
            ChangesMade = true;
        }

        /// <summary>
        /// The data folder link is enabled only if the folder exists, and its tooltip is replaced
        /// by the full folder path. Each log link is enabled only if its file exists at the moment
        /// the form loads; the click handlers check again later.
        /// </summary>
        private void InitialiseLocalDataFolderAndLogFileLinkLabels()
        {
            try
            {
                var mailServerDataFolder = new MailServerDataFolder();
                
                //Initialise Data Folder link
                localDataFolderLinkLabel.Enabled = mailServerDataFolder.DataFolder.Exists;
                toolTip1.SetToolTip(localDataFolderLinkLabel, mailServerDataFolder.DataFolder.FullName);

                //Initialise Mail Transfer Controller Log File link
                string logFileName = "Mail.Transfer.Controller.Log.Txt";
                // Each log file is expected directly inside the data folder under a fixed name.
                _adminGuiLogFile = new FileInfo(Path.Combine(mailServerDataFolder.DataFolder.FullName, logFileName));
                adminGuiLogFileLinkLabel.Enabled = _adminGuiLogFile.Exists;

                //Initialise Options Window Log File link
                logFileName = "Mail.Options.Log.Txt";
                _optionsWindowLogFile = new FileInfo(Path.Combine(mailServerDataFolder.DataFolder.FullName, logFileName));
                optionsWindowLogFileLinkLabel.Enabled = _optionsWindowLogFile.Exists;

                //Initialise Mail Server Log File link
                logFileName = "Mail.Service.Log.Txt";
                _mailServerLogFile = new FileInfo(Path.Combine(mailServerDataFolder.DataFolder.FullName, logFileName));
                mailServerLogFileLinkLabel.Enabled = _mailServerLogFile.Exists;
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Builds a fresh MailServerDataFolder on each click, so the folder is looked up again
        /// rather than taken from the load-time check.
        /// </summary>
        private static void LocalDataFolderLinkLabelClick(object sender, EventArgs e)
        {
            try 
	        {
                var mailServerDataFolder = new MailServerDataFolder();
                // Refresh makes Exists reflect the disk now instead of any cached state.
                mailServerDataFolder.DataFolder.Refresh();

                if (mailServerDataFolder.DataFolder.Exists)
                {
                    // The path is wrapped in quotes so a folder path containing spaces reaches
                    // Explorer as one argument.
                    Process.Start("Explorer.exe", String.Format("\"{0}\"", mailServerDataFolder.DataFolder.FullName));
                }
	        }
	        catch (Exception exception)
	        {
                ExceptionManager.DisplayException("", exception);
	        }
        }

        private void AdminGuiLogFileLinkLabelClick(object sender, EventArgs e)
        {
            try
            {
                DisplayLogFile(_adminGuiLogFile, "Administration GUI");
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
               
        }

        private void OptionsWindowLogFileLinkLabelClick(object sender, EventArgs e)
        {
            try
            {
                DisplayLogFile(_optionsWindowLogFile, "Options Window");
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        private void MailServerLogFileLinkLabelClick(object sender, EventArgs e)
        {
            try
            {
                DisplayLogFile(_mailServerLogFile, "Ship's Mail Server");
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Opens the given log in Notepad if it exists at the time of the click, otherwise shows a
        /// message naming the log by its description instead of its path.
        /// </summary>
        private void DisplayLogFile(FileInfo file, string description)
        {
            try
            {
                // The FileInfo was created at load, so Refresh is needed for Exists to see a log
                // created or deleted since then.
                file.Refresh();

                if (file.Exists)
                {
                    Process.Start("Notepad.exe", String.Format("\"{0}\"",file.FullName));
                }
                else
                {
                    MessageBox.Show(this, String.Format("The log file:\r\n\r\n{0}\r\n\r\ndoes not exist.", description),
                                           "Display Log File", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Asks for confirmation only while ChangesMade is true; choosing Cancel sets e.Cancel and
        /// keeps the form open. After a successful save ChangesMade is false, so the Save All &amp;
        /// Exit path closes without a prompt.
        /// </summary>
        private void OptionsFormFormClosing(Object sender, FormClosingEventArgs e)
        {
            try
            {
                if (ChangesMade)
                {
                    if (MessageBox.Show("Your changes to the settings will be lost.  Exit without saving changes?",
                                        "Exit without saving changes?",
                                        MessageBoxButtons.OKCancel) == DialogResult.Cancel)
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
        /// Setting this also enables or disables the Reset and Save Change(s) buttons, so they are
        /// enabled exactly while unsaved edits are recorded.
        /// </summary>
        private bool ChangesMade
        {
            get { return _changesMade; }
            set
            {
                _changesMade = value;
                resetButton.Enabled = _changesMade;
                applyButton.Enabled = _changesMade;
            }
        }

        /// <summary>
        /// Registers the options log file in the mail server data folder with
        /// Log.AddDefaultFileLogTarget and writes a header; a failure is shown to the user and
        /// loading continues.
        /// </summary>
        private static void InitialiseLogging()
        {
            try
            {
                var mailServerDataFolder = new MailServerDataFolder();
                string optionsLogFilePath = Path.Combine(mailServerDataFolder.DataFolder.FullName,
                                                          "Mail.Options.Log.Txt");
                Log.AddDefaultFileLogTarget(new FileInfo(optionsLogFilePath));
                Log.WriteLogHeader();
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }    
        }

        /// <summary>
        /// Reads the settings file into the controls; used on first load and by Reset to discard
        /// edits. It must finish by setting ChangesMade to false, because on Reset the TextChanged
        /// handlers are attached and the assignments and validators below set it to true.
        /// </summary>
        private void LoadSettingsFromConfigFile()
        {
            try
            {
                Logger.Info("Loading settings");

                var dataFolder = new MailServerDataFolder();
                var settingsFile = new ClientSpecificSettingsFile(MailServerSettings.InitialSettingsFileName, MailServerSettings.WorkingSettingsFileName, dataFolder.DataFolder);

                // When the working settings file is missing, a working copy is created first, so
                // the reader below always gets a file.
                if (!settingsFile.Exists)
                {
                    Logger.Info(String.Format("Creating a working copy of the client specific settings file: {0}", settingsFile.FullName));
                    settingsFile.CreateWorkingCopy();
                }

                Logger.Info(String.Format("Local settings file is: {0}", settingsFile.FullName));
                var configurationReaderWriter = new ConfigurationReaderWriter(settingsFile.FullName);
                _mailServerSettings = new MailServerSettings(configurationReaderWriter);

                installationIdUserControl1.InstallationIdentifier = _mailServerSettings.InstallationIdentifier;

                // Invariant culture keeps the port text free of group separators, so the
                // validators and Int32.Parse read it back.
                smtpPortTextBox.Text = _mailServerSettings.LocalSmtpPort.ToString(CultureInfo.InvariantCulture);
                pop3PortTextBox.Text = _mailServerSettings.LocalPop3Port.ToString(CultureInfo.InvariantCulture);

                transferTimesTextBox.Text = _mailServerSettings.TransferTimesGmt;

                satelliteConfigurationUserControl1.SatelliteConfiguration = _mailServerSettings.SatelliteConfiguration;
                satelliteConfigurationUserControl1.RefreshSatelliteTerminalConfigurationDisplay();
           
                //Force validation of form fields
                SmtpPortTextBoxValidating(this, new CancelEventArgs());
                Pop3PortTextBoxValidating(this, new CancelEventArgs());
                TransferTimesTextBoxValidating(this, new CancelEventArgs());

                ChangesMade = false;
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// This returns true only when the settings were written. A null installation ID, a port
        /// or time flagged by its validator, or a rejected satellite setup switches to the
        /// relevant tab and returns false. Any exception is displayed and also gives false.
        /// </summary>
        private bool SaveSettingsToConfigFile()
        {
            try
            {
                Logger.Info("Saving settings to file.");

                var installationId = installationIdUserControl1.InstallationIdentifier;

                // A null identifier from the control blocks the save and shows the General tab.
                if (installationId != null)
                {
                    _mailServerSettings.InstallationIdentifier = installationId;
                }
                else
                {
                    tabControl1.SelectedTab = generalTabPage;
                    return false;
                }

                // Ports and times that the validators flag are not saved, and the service is not
                // restarted.
                SmtpPortTextBoxValidating(this, new CancelEventArgs());
                Pop3PortTextBoxValidating(this, new CancelEventArgs());
                TransferTimesTextBoxValidating(this, new CancelEventArgs());
                // Each validator leaves an empty error string when its field passed, so any
                // non-empty string means that field failed.
                if (errorProvider1.GetError(smtpPortTextBox) != "" || errorProvider1.GetError(pop3PortTextBox) != ""
                    || errorProvider1.GetError(transferTimesTextBox) != "")
                {
                    tabControl1.SelectedTab = generalTabPage;
                    return false;
                }

                // Int32.Parse runs only after both port validators found the texts parse as int
                // and are above zero.
                _mailServerSettings.LocalSmtpPort = Int32.Parse(smtpPortTextBox.Text);
                _mailServerSettings.LocalPop3Port = Int32.Parse(pop3PortTextBox.Text);

                _mailServerSettings.TransferTimesGmt = transferTimesTextBox.Text;

                // When the satellite control rejects its input, the ID, ports and times have
                // already been copied into _mailServerSettings in memory but Save is not called,
                // so nothing is written to the file.
                if (!satelliteConfigurationUserControl1.ReadSatelliteTerminalConfigurationFromUi())
                {
                    tabControl1.SelectedTab = satelliteTabPage;
                    return false;
                }

                _mailServerSettings.Save();

                // Cleared after the write so a following close does not ask about unsaved changes.
                ChangesMade = false;

                Logger.Info("Saved settings to file.");
                return true;
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
            return false;
        }

        /// <summary>
        /// The service is stopped before deleting so that its data files are not in use. If any
        /// deletion throws, the catch shows the error and starts the service again.
        /// </summary>
        private void ClearCacheButtonClick(Object sender, EventArgs e)
        {
            try
            {
                Logger.Info("Clear cache button clicked");
                var serviceHelper = new ServiceProcessHelper(MailServiceName);
                // Stopped before any deletion; every path out of this method, success or
                // exception, starts the service again.
                serviceHelper.StopService();

                var mailServerDataFolder = new MailServerDataFolder();

                if (clearCacheZipFilesCheckBox.Checked)
                {
                    Logger.Info("Deleting transfer zip files");

                    // Deletes the transfer in and out folders with their contents.
                    // Directory.Delete throws if a folder does not exist, which sends control to
                    // the catch and skips the later deletions.
                    Directory.Delete(mailServerDataFolder.TransferInDirectory.FullName, true);
                    Directory.Delete(mailServerDataFolder.TransferOutDirectory.FullName, true);
                }

                if (clearCacheDatabaseCheckBox.Checked)
                {
                    Logger.Info("Deleting local database");

                    // The user database is a single file in the data folder; a missing file is
                    // only logged as a warning and is not an error.
                    string filePath = Path.Combine(mailServerDataFolder.DataFolder.FullName, "UserAccountDb.xml");
                    if (File.Exists(filePath))
                    {
                        Logger.Info(String.Format("Deleting file: {0}", filePath));
                        File.Delete(filePath);
                    }
                    else
                    {
                        Logger.Warn(String.Format("Local database file not found: {0}", filePath));
                    }
                }

                if (clearCacheMailStoreCheckBox.Checked)
                {
                    // The mail store is the only choice that asks again, and the question comes
                    // while the service is already stopped. Cancel skips only this deletion; the
                    // message and restart below still run.
                    DialogResult result = MessageBox.Show(this,
                                                          "Warning: clearing the User Mail Store will delete any downloaded" +
                                                          " emails that have not been picked up by your email client (e.g. Outlook).\r\n\r\n"
                                                          +
                                                          "Are you are sure you want to delete User Mail Store files?",
                                                          "Clear Cache - User Mail Store",
                                                          MessageBoxButtons.OKCancel,
                                                          MessageBoxIcon.Exclamation);

                    if (result == DialogResult.OK)
                    {
                        Logger.Info("Deleting local user mail store");

                        Directory.Delete(new MailServerDataFolder().MailStoreDirectory.FullName, true);
                    }
                }

                // Shown after the deletions that were chosen, including when the mail store was
                // declined.
                MessageBox.Show(this, "Cache cleared.  The Ship's Mail Service will be restarted.",
                                      "Clear Cache",
                                      MessageBoxButtons.OK,
                                      MessageBoxIcon.Information);

                serviceHelper.StartService();
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
                // RestartMailService stops and then starts, so it works whether or not StopService
                // succeeded before the error.
                RestartMailService();
            }
        }


        /// <summary>
        /// Saves and restarts the service, keeping the form open; when the save returns false
        /// nothing is restarted.
        /// </summary>
        private void ApplyButtonClick(Object sender, EventArgs e)
        {
            try
            {
                Logger.Info("Apply button clicked");

                if (SaveSettingsToConfigFile())
                {
                    RestartMailService();
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Saves, restarts and closes. RestartMailService shows its own errors instead of throwing,
        /// so the form still closes if the restart fails.
        /// </summary>
        private void OkButtonClick(Object sender, EventArgs e)
        {
            try
            {
                Logger.Info("OK button clicked");

                if (SaveSettingsToConfigFile())
                {
                    RestartMailService();
                    // ChangesMade was cleared by the save, so FormClosing does not prompt here.
                    Close();
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Discards edits by reloading from the settings file. The prompt appears only when
        /// ChangesMade is true, and Cancel leaves the edited values in place.
        /// </summary>
        private void ResetButtonClick(Object sender, EventArgs e)
        {
            try
            {
                Logger.Info("Reset button clicked");

                if (ChangesMade)
                {
                    if (MessageBox.Show("Your changes to the settings will be lost.  Reset all changes?",
                                        "Reset all changes?", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                    {
                        return;
                    }
                }

                LoadSettingsFromConfigFile();
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Close raises FormClosing, which asks for confirmation while unsaved edits exist.
        /// </summary>
        private void CancelButtonClick(Object sender, EventArgs e)
        {
            try
            {
                Logger.Info("Cancel button clicked");

                Close();
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        private void ResetSmtpPop3PortsButtonClick(Object sender, EventArgs e)
        {
            try
            {
                // Set explicitly so the reset counts as an edit even when the boxes already hold
                // these values and no TextChanged occurs.
                ChangesMade = true;
                pop3PortTextBox.Text = "110";
                // Errors are cleared directly because both defaults would pass their validators.
                errorProvider1.SetError(pop3PortTextBox, "");

                smtpPortTextBox.Text = "25";
                errorProvider1.SetError(smtpPortTextBox, "");
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Sets or clears the SMTP box's error text; e.CancelEvent is never set, so focus can
        /// always leave the box. Example: "25" clears the error, "0" gives the greater-than-zero
        /// message, "2x" gives the whole-number message. SaveSettingsToConfigFile reads the result
        /// through errorProvider1.
        /// </summary>
        private void SmtpPortTextBoxValidating(Object sender, CancelEventArgs e)
        {
            try
            {
                int smtpPort;
                if (int.TryParse(smtpPortTextBox.Text, out smtpPort))
                {
                    if (smtpPort > 0)
                    {
                        errorProvider1.SetError(smtpPortTextBox, "");
                    }
                    else
                    {
                        errorProvider1.SetError(smtpPortTextBox, "SMTP Service Port must be greater than zero. E.G.: 25");
                    }
                }
                else
                {
                    errorProvider1.SetError(smtpPortTextBox, "SMTP Service Port must be a whole number. E.G.: 25");
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Same rules as the SMTP validator applied to the POP3 box: text must parse as int and be
        /// above zero, otherwise its error text is set. Example: "110" passes, "-1" fails the
        /// greater-than-zero check.
        /// </summary>
        private void Pop3PortTextBoxValidating(Object sender, CancelEventArgs e)
        {
            try
            {
                int pop3Port;

                if (int.TryParse(pop3PortTextBox.Text, out pop3Port))
                {
                    if (pop3Port > 0)
                    {
                        errorProvider1.SetError(pop3PortTextBox, "");
                    }
                    else
                    {
                        errorProvider1.SetError(pop3PortTextBox, "POP3 Service Port must be a greater than zero. E.G.: 110");
                    }
                }
                else
                {
                    errorProvider1.SetError(pop3PortTextBox, "POP3 Service Port must be a whole number. E.G.: 110");
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Removes all spaces, splits on commas and accepts each entry that is exactly five
        /// characters long; empty text is accepted as no times. Example: " 08:30, 12:30" becomes
        /// "08:30,12:30" and passes, "8:30" fails with length four, and "08:30," fails on the empty
        /// entry after the trailing comma.
        /// </summary>
        private void TransferTimesTextBoxValidating(Object sender, CancelEventArgs e)
        {
            try
            {
                var invalidTimeFound = false;
                // When spaces are removed this assignment changes the text and raises TextChanged,
                // which marks the form as changed; the load path clears that flag afterwards.
                transferTimesTextBox.Text = transferTimesTextBox.Text.Replace(" ", "");
                if (transferTimesTextBox.Text.Length > 0)
                {
                    String[] transferTimes = transferTimesTextBox.Text.Split(new[]{','});
                    foreach (var transferTime in transferTimes)
                    {
                        if (transferTime.Length != 5)
                        {
                            errorProvider1.SetError(transferTimesTextBox,
                                                    String.Format(
                                                        "All times must be in 24 hour clock format HH:MM, e.g. 09:27 or 17:30.  '{0}' is not a valid time.",
                                                        transferTime));
                            invalidTimeFound = true;
                            // Stops at the first bad entry, so the message names only that one.
                            break;
                        }
                    }
                }
                if (!invalidTimeFound)
                {
                    errorProvider1.SetError(transferTimesTextBox, "");
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Keeps at most one automatic file transfer window: the first click creates and shows it,
        /// later clicks restore it from minimized and bring it to the front.
        /// </summary>
        private void AutomaticFileTransfersLinkLabelLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                if (_aftSettingsWindow == null)
                {
                    _aftSettingsWindow = new AftSettingsForm();
                    _aftSettingsWindow.FormClosed += AftSettingsWindowFormClosed;
                    _aftSettingsWindow.Show();
                }
                else
                {
                    if (_aftSettingsWindow.WindowState == FormWindowState.Minimized)
                    {
                        _aftSettingsWindow.WindowState = FormWindowState.Normal;
                    }
                    _aftSettingsWindow.Activate();
                }
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Unsubscribes and clears the field so the next link click creates a new window instead of
        /// using the closed one.
        /// </summary>
        private void AftSettingsWindowFormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                _aftSettingsWindow.FormClosed -= AftSettingsWindowFormClosed;
                _aftSettingsWindow = null;
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }

        /// <summary>
        /// Stops then starts the service; errors are displayed and not rethrown, so callers carry
        /// on after a failed restart.
        /// </summary>
        private static void RestartMailService()
        {
            try
            {
                Logger.Info("Restarting the Ship's Mail Service.");
                var serviceHelper = new ServiceProcessHelper(MailServiceName);
                serviceHelper.StopService();
                serviceHelper.StartService();
            }
            catch (Exception exception)
            {
                ExceptionManager.DisplayException("", exception);
            }
        }
    }
}
