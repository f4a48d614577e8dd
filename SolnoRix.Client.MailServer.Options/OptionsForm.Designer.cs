namespace SolnoRix.Client.MailServer.Options
{
    partial class OptionsForm
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Label label9;
            System.Windows.Forms.Label label8;
            System.Windows.Forms.Label label7;
            System.Windows.Forms.Label label6;
            System.Windows.Forms.Label transferTimesLabel;
            System.Windows.Forms.Label label4;
            System.Windows.Forms.Label label3;
            System.Windows.Forms.Label label2;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.generalTabPage = new System.Windows.Forms.TabPage();
            this.installationIdUserControl1 = new SolnoRix.Client.UI.Configuration.InstallationIdUserControl();
            this.timedTransfersGroupBox = new System.Windows.Forms.GroupBox();
            this.transferTimesTextBox = new System.Windows.Forms.TextBox();
            this.emailServerGroupBox = new System.Windows.Forms.GroupBox();
            this.resetSmtpPop3PortsButton = new System.Windows.Forms.Button();
            this.pop3PortTextBox = new System.Windows.Forms.TextBox();
            this.smtpPortTextBox = new System.Windows.Forms.TextBox();
            this.satelliteTabPage = new System.Windows.Forms.TabPage();
            this.satelliteConfigurationUserControl1 = new SolnoRix.Client.UI.Configuration.SatelliteConfigurationUserControl();
            this.dataTabPage = new System.Windows.Forms.TabPage();
            this.automaticFileTransferGroupBox = new System.Windows.Forms.GroupBox();
            this.automaticFileTransfersLinkLabel = new System.Windows.Forms.LinkLabel();
            this.dataFolderGroupBox = new System.Windows.Forms.GroupBox();
            this.localDataFolderLinkLabel = new System.Windows.Forms.LinkLabel();
            this.logFilesGroupBox = new System.Windows.Forms.GroupBox();
            this.adminGuiLogFileLinkLabel = new System.Windows.Forms.LinkLabel();
            this.mailServerLogFileLinkLabel = new System.Windows.Forms.LinkLabel();
            this.optionsWindowLogFileLinkLabel = new System.Windows.Forms.LinkLabel();
            this.clearCacheTabPage = new System.Windows.Forms.TabPage();
            this.clearCacheGroupBox = new System.Windows.Forms.GroupBox();
            this.clearCacheDatabaseCheckBox = new System.Windows.Forms.CheckBox();
            this.clearCacheMailStoreCheckBox = new System.Windows.Forms.CheckBox();
            this.clearCacheZipFilesCheckBox = new System.Windows.Forms.CheckBox();
            this.clearCacheLabel2 = new System.Windows.Forms.Label();
            this.clearCacheLabel1 = new System.Windows.Forms.Label();
            this.clearCacheButton = new System.Windows.Forms.Button();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.resetButton = new System.Windows.Forms.Button();
            this.applyButton = new System.Windows.Forms.Button();
            label9 = new System.Windows.Forms.Label();
            label8 = new System.Windows.Forms.Label();
            label7 = new System.Windows.Forms.Label();
            label6 = new System.Windows.Forms.Label();
            transferTimesLabel = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            this.tabControl1.SuspendLayout();
            this.generalTabPage.SuspendLayout();
            this.timedTransfersGroupBox.SuspendLayout();
            this.emailServerGroupBox.SuspendLayout();
            this.satelliteTabPage.SuspendLayout();
            this.dataTabPage.SuspendLayout();
            this.automaticFileTransferGroupBox.SuspendLayout();
            this.dataFolderGroupBox.SuspendLayout();
            this.logFilesGroupBox.SuspendLayout();
            this.clearCacheTabPage.SuspendLayout();
            this.clearCacheGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // label9
            // 
            label9.AutoSize = true;
            label9.Location = new System.Drawing.Point(283, 44);
            label9.Name = "label9";
            label9.Size = new System.Drawing.Size(225, 16);
            label9.TabIndex = 8;
            label9.Text = "Example: 08:30,12:30,16:30,18:30";
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new System.Drawing.Point(14, 80);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(373, 16);
            label8.TabIndex = 7;
            label8.Text = "Multiple transfer times should be separated by commas (,)";
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new System.Drawing.Point(14, 62);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(395, 16);
            label7.TabIndex = 6;
            label7.Text = "All times are GMT (aka UTC) in 24 hour clock format (HH:MM)";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(14, 44);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(341, 16);
            label6.TabIndex = 5;
            label6.Text = "Note: Transfers will start automatically at these times.";
            // 
            // transferTimesLabel
            // 
            transferTimesLabel.AutoSize = true;
            transferTimesLabel.Location = new System.Drawing.Point(14, 23);
            transferTimesLabel.Name = "transferTimesLabel";
            transferTimesLabel.Size = new System.Drawing.Size(102, 16);
            transferTimesLabel.TabIndex = 3;
            transferTimesLabel.Text = "Transfer Times";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(15, 74);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(541, 16);
            label4.TabIndex = 4;
            label4.Text = "Note: These ports must be opened on your firewall for LAN access to the mail server.";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(15, 51);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(126, 16);
            label3.TabIndex = 3;
            label3.Text = "POP3 Service Port";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(15, 22);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(127, 16);
            label2.TabIndex = 1;
            label2.Text = "SMTP Service Port";
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(697, 398);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 25);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "&Cancel";
            this.toolTip1.SetToolTip(this.cancelButton, "Exit this application without saving changes.");
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(473, 398);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(108, 25);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "&Save All && Exit";
            this.toolTip1.SetToolTip(this.okButton, "Save any changes to the configuration file and exit this application.");
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.generalTabPage);
            this.tabControl1.Controls.Add(this.satelliteTabPage);
            this.tabControl1.Controls.Add(this.dataTabPage);
            this.tabControl1.Controls.Add(this.clearCacheTabPage);
            this.tabControl1.Location = new System.Drawing.Point(12, 13);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(760, 379);
            this.tabControl1.TabIndex = 0;
            // 
            // generalTabPage
            // 
            this.generalTabPage.Controls.Add(this.installationIdUserControl1);
            this.generalTabPage.Controls.Add(this.timedTransfersGroupBox);
            this.generalTabPage.Controls.Add(this.emailServerGroupBox);
            this.generalTabPage.Location = new System.Drawing.Point(4, 25);
            this.generalTabPage.Name = "generalTabPage";
            this.generalTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.generalTabPage.Size = new System.Drawing.Size(752, 350);
            this.generalTabPage.TabIndex = 0;
            this.generalTabPage.Text = "General";
            this.generalTabPage.UseVisualStyleBackColor = true;
            // 
            // installationIdUserControl1
            // 
            this.installationIdUserControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.installationIdUserControl1.InstallationIdentifier = null;
            this.installationIdUserControl1.Location = new System.Drawing.Point(7, 7);
            this.installationIdUserControl1.Margin = new System.Windows.Forms.Padding(4);
            this.installationIdUserControl1.Name = "installationIdUserControl1";
            this.installationIdUserControl1.Size = new System.Drawing.Size(571, 83);
            this.installationIdUserControl1.SupportEmailAddress = "technicalsupport@mailvendor.example";
            this.installationIdUserControl1.TabIndex = 3;
            // 
            // timedTransfersGroupBox
            // 
            this.timedTransfersGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.timedTransfersGroupBox.Controls.Add(label9);
            this.timedTransfersGroupBox.Controls.Add(label8);
            this.timedTransfersGroupBox.Controls.Add(label7);
            this.timedTransfersGroupBox.Controls.Add(label6);
            this.timedTransfersGroupBox.Controls.Add(this.transferTimesTextBox);
            this.timedTransfersGroupBox.Controls.Add(transferTimesLabel);
            this.timedTransfersGroupBox.Location = new System.Drawing.Point(7, 204);
            this.timedTransfersGroupBox.Name = "timedTransfersGroupBox";
            this.timedTransfersGroupBox.Size = new System.Drawing.Size(570, 109);
            this.timedTransfersGroupBox.TabIndex = 2;
            this.timedTransfersGroupBox.TabStop = false;
            this.timedTransfersGroupBox.Text = "Timed Transfers";
            // 
            // transferTimesTextBox
            // 
            this.transferTimesTextBox.Location = new System.Drawing.Point(127, 19);
            this.transferTimesTextBox.MaxLength = 400;
            this.transferTimesTextBox.Name = "transferTimesTextBox";
            this.transferTimesTextBox.Size = new System.Drawing.Size(260, 23);
            this.transferTimesTextBox.TabIndex = 0;
            // 
            // emailServerGroupBox
            // 
            this.emailServerGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.emailServerGroupBox.Controls.Add(this.resetSmtpPop3PortsButton);
            this.emailServerGroupBox.Controls.Add(label4);
            this.emailServerGroupBox.Controls.Add(label3);
            this.emailServerGroupBox.Controls.Add(this.pop3PortTextBox);
            this.emailServerGroupBox.Controls.Add(label2);
            this.emailServerGroupBox.Controls.Add(this.smtpPortTextBox);
            this.emailServerGroupBox.Location = new System.Drawing.Point(6, 96);
            this.emailServerGroupBox.Name = "emailServerGroupBox";
            this.emailServerGroupBox.Size = new System.Drawing.Size(570, 102);
            this.emailServerGroupBox.TabIndex = 1;
            this.emailServerGroupBox.TabStop = false;
            this.emailServerGroupBox.Text = "Email Server";
            // 
            // resetSmtpPop3PortsButton
            // 
            this.resetSmtpPop3PortsButton.Location = new System.Drawing.Point(312, 17);
            this.resetSmtpPop3PortsButton.Name = "resetSmtpPop3PortsButton";
            this.resetSmtpPop3PortsButton.Size = new System.Drawing.Size(75, 25);
            this.resetSmtpPop3PortsButton.TabIndex = 2;
            this.resetSmtpPop3PortsButton.TabStop = false;
            this.resetSmtpPop3PortsButton.Text = "Reset";
            this.toolTip1.SetToolTip(this.resetSmtpPop3PortsButton, "Reset the SMTP and POP3 service ports to their default values.");
            this.resetSmtpPop3PortsButton.UseVisualStyleBackColor = true;
            // 
            // pop3PortTextBox
            // 
            this.pop3PortTextBox.Location = new System.Drawing.Point(172, 48);
            this.pop3PortTextBox.MaxLength = 5;
            this.pop3PortTextBox.Name = "pop3PortTextBox";
            this.pop3PortTextBox.Size = new System.Drawing.Size(57, 23);
            this.pop3PortTextBox.TabIndex = 1;
            this.toolTip1.SetToolTip(this.pop3PortTextBox, "The IP port on this machine used by the ship's email server to accept connections for incoming (POP3) email.  The default port is 110");
            // 
            // smtpPortTextBox
            // 
            this.smtpPortTextBox.Location = new System.Drawing.Point(172, 19);
            this.smtpPortTextBox.MaxLength = 5;
            this.smtpPortTextBox.Name = "smtpPortTextBox";
            this.smtpPortTextBox.Size = new System.Drawing.Size(57, 23);
            this.smtpPortTextBox.TabIndex = 0;
            this.toolTip1.SetToolTip(this.smtpPortTextBox, "The IP port on this machine used by the ship's email server to accept connections for outgoing (SMTP) email.  The default port is 25");
            // 
            // satelliteTabPage
            // 
            this.satelliteTabPage.Controls.Add(this.satelliteConfigurationUserControl1);
            this.satelliteTabPage.Location = new System.Drawing.Point(4, 25);
            this.satelliteTabPage.Name = "satelliteTabPage";
            this.satelliteTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.satelliteTabPage.Size = new System.Drawing.Size(752, 350);
            this.satelliteTabPage.TabIndex = 1;
            this.satelliteTabPage.Text = "Satellite";
            this.satelliteTabPage.UseVisualStyleBackColor = true;
            // 
            // satelliteConfigurationUserControl1
            // 
            this.satelliteConfigurationUserControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.satelliteConfigurationUserControl1.Location = new System.Drawing.Point(3, 3);
            this.satelliteConfigurationUserControl1.Margin = new System.Windows.Forms.Padding(4);
            this.satelliteConfigurationUserControl1.Name = "satelliteConfigurationUserControl1";
            this.satelliteConfigurationUserControl1.SatelliteConfiguration = null;
            this.satelliteConfigurationUserControl1.Size = new System.Drawing.Size(746, 344);
            this.satelliteConfigurationUserControl1.TabIndex = 0;
            // 
            // dataTabPage
            // 
            this.dataTabPage.Controls.Add(this.automaticFileTransferGroupBox);
            this.dataTabPage.Controls.Add(this.dataFolderGroupBox);
            this.dataTabPage.Controls.Add(this.logFilesGroupBox);
            this.dataTabPage.Location = new System.Drawing.Point(4, 25);
            this.dataTabPage.Name = "dataTabPage";
            this.dataTabPage.Size = new System.Drawing.Size(752, 350);
            this.dataTabPage.TabIndex = 2;
            this.dataTabPage.Text = "Files / Data";
            this.dataTabPage.UseVisualStyleBackColor = true;
            // 
            // automaticFileTransferGroupBox
            // 
            this.automaticFileTransferGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.automaticFileTransferGroupBox.Controls.Add(this.automaticFileTransfersLinkLabel);
            this.automaticFileTransferGroupBox.Location = new System.Drawing.Point(6, 157);
            this.automaticFileTransferGroupBox.Name = "automaticFileTransferGroupBox";
            this.automaticFileTransferGroupBox.Size = new System.Drawing.Size(570, 50);
            this.automaticFileTransferGroupBox.TabIndex = 2;
            this.automaticFileTransferGroupBox.TabStop = false;
            this.automaticFileTransferGroupBox.Text = "Automatic File Transfer";
            // 
            // automaticFileTransfersLinkLabel
            // 
            this.automaticFileTransfersLinkLabel.AutoSize = true;
            this.automaticFileTransfersLinkLabel.Location = new System.Drawing.Point(6, 20);
            this.automaticFileTransfersLinkLabel.Name = "automaticFileTransfersLinkLabel";
            this.automaticFileTransfersLinkLabel.Size = new System.Drawing.Size(288, 16);
            this.automaticFileTransfersLinkLabel.TabIndex = 0;
            this.automaticFileTransfersLinkLabel.TabStop = true;
            this.automaticFileTransfersLinkLabel.Text = "Configure Automatic File Transfer on this PC";
            this.automaticFileTransfersLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.AutomaticFileTransfersLinkLabelLinkClicked);
            // 
            // dataFolderGroupBox
            // 
            this.dataFolderGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataFolderGroupBox.Controls.Add(this.localDataFolderLinkLabel);
            this.dataFolderGroupBox.Location = new System.Drawing.Point(6, 101);
            this.dataFolderGroupBox.Name = "dataFolderGroupBox";
            this.dataFolderGroupBox.Size = new System.Drawing.Size(570, 50);
            this.dataFolderGroupBox.TabIndex = 1;
            this.dataFolderGroupBox.TabStop = false;
            this.dataFolderGroupBox.Text = "Data Folders";
            // 
            // localDataFolderLinkLabel
            // 
            this.localDataFolderLinkLabel.AutoSize = true;
            this.localDataFolderLinkLabel.Location = new System.Drawing.Point(6, 20);
            this.localDataFolderLinkLabel.Name = "localDataFolderLinkLabel";
            this.localDataFolderLinkLabel.Size = new System.Drawing.Size(202, 16);
            this.localDataFolderLinkLabel.TabIndex = 0;
            this.localDataFolderLinkLabel.TabStop = true;
            this.localDataFolderLinkLabel.Text = "Ship's Email Server data folder";
            this.toolTip1.SetToolTip(this.localDataFolderLinkLabel, "Open the data folder in Windows Explorer.");
            // 
            // logFilesGroupBox
            // 
            this.logFilesGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.logFilesGroupBox.Controls.Add(this.adminGuiLogFileLinkLabel);
            this.logFilesGroupBox.Controls.Add(this.mailServerLogFileLinkLabel);
            this.logFilesGroupBox.Controls.Add(this.optionsWindowLogFileLinkLabel);
            this.logFilesGroupBox.Location = new System.Drawing.Point(6, 6);
            this.logFilesGroupBox.Name = "logFilesGroupBox";
            this.logFilesGroupBox.Size = new System.Drawing.Size(570, 89);
            this.logFilesGroupBox.TabIndex = 0;
            this.logFilesGroupBox.TabStop = false;
            this.logFilesGroupBox.Text = "Log Files";
            // 
            // adminGuiLogFileLinkLabel
            // 
            this.adminGuiLogFileLinkLabel.AutoSize = true;
            this.adminGuiLogFileLinkLabel.Location = new System.Drawing.Point(6, 40);
            this.adminGuiLogFileLinkLabel.Name = "adminGuiLogFileLinkLabel";
            this.adminGuiLogFileLinkLabel.Size = new System.Drawing.Size(179, 16);
            this.adminGuiLogFileLinkLabel.TabIndex = 1;
            this.adminGuiLogFileLinkLabel.TabStop = true;
            this.adminGuiLogFileLinkLabel.Text = "Mail Transfer Controller log";
            this.toolTip1.SetToolTip(this.adminGuiLogFileLinkLabel, "Open the log file for the email server administration application.");
            // 
            // mailServerLogFileLinkLabel
            // 
            this.mailServerLogFileLinkLabel.AutoSize = true;
            this.mailServerLogFileLinkLabel.Location = new System.Drawing.Point(6, 20);
            this.mailServerLogFileLinkLabel.Name = "mailServerLogFileLinkLabel";
            this.mailServerLogFileLinkLabel.Size = new System.Drawing.Size(266, 16);
            this.mailServerLogFileLinkLabel.TabIndex = 0;
            this.mailServerLogFileLinkLabel.TabStop = true;
            this.mailServerLogFileLinkLabel.Text = "Ship Email Server and Email Transfer log";
            this.toolTip1.SetToolTip(this.mailServerLogFileLinkLabel, "Open the log file for the ship's email server.");
            // 
            // optionsWindowLogFileLinkLabel
            // 
            this.optionsWindowLogFileLinkLabel.AutoSize = true;
            this.optionsWindowLogFileLinkLabel.Location = new System.Drawing.Point(6, 60);
            this.optionsWindowLogFileLinkLabel.Name = "optionsWindowLogFileLinkLabel";
            this.optionsWindowLogFileLinkLabel.Size = new System.Drawing.Size(309, 16);
            this.optionsWindowLogFileLinkLabel.TabIndex = 2;
            this.optionsWindowLogFileLinkLabel.TabStop = true;
            this.optionsWindowLogFileLinkLabel.Text = "Options Window log (the log for this application)";
            this.toolTip1.SetToolTip(this.optionsWindowLogFileLinkLabel, "Open the log file for the ship's email server Options application (this application).");
            // 
            // clearCacheTabPage
            // 
            this.clearCacheTabPage.Controls.Add(this.clearCacheGroupBox);
            this.clearCacheTabPage.Location = new System.Drawing.Point(4, 25);
            this.clearCacheTabPage.Name = "clearCacheTabPage";
            this.clearCacheTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.clearCacheTabPage.Size = new System.Drawing.Size(752, 350);
            this.clearCacheTabPage.TabIndex = 3;
            this.clearCacheTabPage.Text = "Clear Cache";
            this.clearCacheTabPage.UseVisualStyleBackColor = true;
            // 
            // clearCacheGroupBox
            // 
            this.clearCacheGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.clearCacheGroupBox.Controls.Add(this.clearCacheDatabaseCheckBox);
            this.clearCacheGroupBox.Controls.Add(this.clearCacheMailStoreCheckBox);
            this.clearCacheGroupBox.Controls.Add(this.clearCacheZipFilesCheckBox);
            this.clearCacheGroupBox.Controls.Add(this.clearCacheLabel2);
            this.clearCacheGroupBox.Controls.Add(this.clearCacheLabel1);
            this.clearCacheGroupBox.Controls.Add(this.clearCacheButton);
            this.clearCacheGroupBox.Location = new System.Drawing.Point(7, 6);
            this.clearCacheGroupBox.Name = "clearCacheGroupBox";
            this.clearCacheGroupBox.Size = new System.Drawing.Size(570, 173);
            this.clearCacheGroupBox.TabIndex = 0;
            this.clearCacheGroupBox.TabStop = false;
            this.clearCacheGroupBox.Text = "Clear Cache";
            // 
            // clearCacheDatabaseCheckBox
            // 
            this.clearCacheDatabaseCheckBox.Checked = true;
            this.clearCacheDatabaseCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.clearCacheDatabaseCheckBox.Location = new System.Drawing.Point(12, 88);
            this.clearCacheDatabaseCheckBox.Name = "clearCacheDatabaseCheckBox";
            this.clearCacheDatabaseCheckBox.Size = new System.Drawing.Size(340, 18);
            this.clearCacheDatabaseCheckBox.TabIndex = 1;
            this.clearCacheDatabaseCheckBox.Text = "Delete the Local User Database?";
            this.toolTip1.SetToolTip(this.clearCacheDatabaseCheckBox, "Delete the local user database?  The database is recreated when the service is restarted.");
            this.clearCacheDatabaseCheckBox.UseVisualStyleBackColor = true;
            // 
            // clearCacheMailStoreCheckBox
            // 
            this.clearCacheMailStoreCheckBox.Location = new System.Drawing.Point(12, 112);
            this.clearCacheMailStoreCheckBox.Name = "clearCacheMailStoreCheckBox";
            this.clearCacheMailStoreCheckBox.Size = new System.Drawing.Size(340, 18);
            this.clearCacheMailStoreCheckBox.TabIndex = 2;
            this.clearCacheMailStoreCheckBox.Text = "Delete all User Mail Store files?";
            this.toolTip1.SetToolTip(this.clearCacheMailStoreCheckBox, "Delete any items waiting to be sent to the server and items waiting to be picked up by Outlook?");
            this.clearCacheMailStoreCheckBox.UseVisualStyleBackColor = true;
            // 
            // clearCacheZipFilesCheckBox
            // 
            this.clearCacheZipFilesCheckBox.Checked = true;
            this.clearCacheZipFilesCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.clearCacheZipFilesCheckBox.Location = new System.Drawing.Point(12, 64);
            this.clearCacheZipFilesCheckBox.Name = "clearCacheZipFilesCheckBox";
            this.clearCacheZipFilesCheckBox.Size = new System.Drawing.Size(340, 18);
            this.clearCacheZipFilesCheckBox.TabIndex = 0;
            this.clearCacheZipFilesCheckBox.Text = "Delete all Email Transfer (ZIP) files?";
            this.toolTip1.SetToolTip(this.clearCacheZipFilesCheckBox, "Delete any ZIP files from the Transfer\\In and Transfer\\Out folders?");
            this.clearCacheZipFilesCheckBox.UseVisualStyleBackColor = true;
            // 
            // clearCacheLabel2
            // 
            this.clearCacheLabel2.AutoSize = true;
            this.clearCacheLabel2.Location = new System.Drawing.Point(9, 36);
            this.clearCacheLabel2.Name = "clearCacheLabel2";
            this.clearCacheLabel2.Size = new System.Drawing.Size(324, 16);
            this.clearCacheLabel2.TabIndex = 2;
            this.clearCacheLabel2.Text = "Clear Cache should only be used as a last restort.";
            // 
            // clearCacheLabel1
            // 
            this.clearCacheLabel1.AutoSize = true;
            this.clearCacheLabel1.Location = new System.Drawing.Point(9, 16);
            this.clearCacheLabel1.Name = "clearCacheLabel1";
            this.clearCacheLabel1.Size = new System.Drawing.Size(524, 16);
            this.clearCacheLabel1.TabIndex = 1;
            this.clearCacheLabel1.Text = "Clear Cache may be used to delete data from the Ship's Mail Service data folders.";
            // 
            // clearCacheButton
            // 
            this.clearCacheButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.clearCacheButton.Location = new System.Drawing.Point(460, 142);
            this.clearCacheButton.Name = "clearCacheButton";
            this.clearCacheButton.Size = new System.Drawing.Size(104, 25);
            this.clearCacheButton.TabIndex = 3;
            this.clearCacheButton.Text = "Clear Cache";
            this.toolTip1.SetToolTip(this.clearCacheButton, "Clear selected items from the cache.");
            this.clearCacheButton.UseVisualStyleBackColor = true;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // resetButton
            // 
            this.resetButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.resetButton.Location = new System.Drawing.Point(12, 398);
            this.resetButton.Name = "resetButton";
            this.resetButton.Size = new System.Drawing.Size(75, 25);
            this.resetButton.TabIndex = 4;
            this.resetButton.TabStop = false;
            this.resetButton.Text = "&Reset";
            this.toolTip1.SetToolTip(this.resetButton, "Reset all changes since 'Save Change(s)' was last clicked.");
            this.resetButton.UseVisualStyleBackColor = true;
            // 
            // applyButton
            // 
            this.applyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.applyButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.applyButton.Location = new System.Drawing.Point(587, 398);
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = new System.Drawing.Size(104, 25);
            this.applyButton.TabIndex = 2;
            this.applyButton.Text = "Save &Change(s)";
            this.toolTip1.SetToolTip(this.applyButton, "Save any changes to the configuration file.");
            this.applyButton.UseVisualStyleBackColor = true;
            // 
            // OptionsForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(784, 435);
            this.Controls.Add(this.applyButton);
            this.Controls.Add(this.resetButton);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(520, 480);
            this.Name = "OptionsForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Options";
            this.tabControl1.ResumeLayout(false);
            this.generalTabPage.ResumeLayout(false);
            this.timedTransfersGroupBox.ResumeLayout(false);
            this.timedTransfersGroupBox.PerformLayout();
            this.emailServerGroupBox.ResumeLayout(false);
            this.emailServerGroupBox.PerformLayout();
            this.satelliteTabPage.ResumeLayout(false);
            this.dataTabPage.ResumeLayout(false);
            this.automaticFileTransferGroupBox.ResumeLayout(false);
            this.automaticFileTransferGroupBox.PerformLayout();
            this.dataFolderGroupBox.ResumeLayout(false);
            this.dataFolderGroupBox.PerformLayout();
            this.logFilesGroupBox.ResumeLayout(false);
            this.logFilesGroupBox.PerformLayout();
            this.clearCacheTabPage.ResumeLayout(false);
            this.clearCacheGroupBox.ResumeLayout(false);
            this.clearCacheGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage generalTabPage;
        private System.Windows.Forms.GroupBox emailServerGroupBox;
        private System.Windows.Forms.TabPage satelliteTabPage;
        private System.Windows.Forms.TextBox pop3PortTextBox;
        private System.Windows.Forms.TextBox smtpPortTextBox;
        private System.Windows.Forms.Button resetSmtpPop3PortsButton;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.GroupBox timedTransfersGroupBox;
        private System.Windows.Forms.TextBox transferTimesTextBox;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button resetButton;
        private System.Windows.Forms.Button applyButton;
        private System.Windows.Forms.TabPage dataTabPage;
        private System.Windows.Forms.GroupBox logFilesGroupBox;
        private System.Windows.Forms.LinkLabel optionsWindowLogFileLinkLabel;
        private System.Windows.Forms.LinkLabel mailServerLogFileLinkLabel;
        private System.Windows.Forms.LinkLabel adminGuiLogFileLinkLabel;
        private System.Windows.Forms.GroupBox dataFolderGroupBox;
        private System.Windows.Forms.LinkLabel localDataFolderLinkLabel;
        private SolnoRix.Client.UI.Configuration.InstallationIdUserControl installationIdUserControl1;
        private SolnoRix.Client.UI.Configuration.SatelliteConfigurationUserControl satelliteConfigurationUserControl1;
        private System.Windows.Forms.GroupBox automaticFileTransferGroupBox;
        private System.Windows.Forms.LinkLabel automaticFileTransfersLinkLabel;
        private System.Windows.Forms.TabPage clearCacheTabPage;
        private System.Windows.Forms.GroupBox clearCacheGroupBox;
        private System.Windows.Forms.Button clearCacheButton;
        private System.Windows.Forms.CheckBox clearCacheZipFilesCheckBox;
        private System.Windows.Forms.Label clearCacheLabel2;
        private System.Windows.Forms.Label clearCacheLabel1;
        private System.Windows.Forms.CheckBox clearCacheDatabaseCheckBox;
        private System.Windows.Forms.CheckBox clearCacheMailStoreCheckBox;
    }
}
