namespace SolnoRix.Client.MailServer.Options
{
    partial class AftSettingsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AftSettingsForm));
            this.applyButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.incomingTabPage = new System.Windows.Forms.TabPage();
            this.incomingGroupBox = new System.Windows.Forms.GroupBox();
            this.incomingListView = new System.Windows.Forms.ListView();
            this.inDescriptionColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.inEmailSenderColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.inEmailSubjectColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.panel1 = new System.Windows.Forms.Panel();
            this.incomingDeleteButton = new System.Windows.Forms.Button();
            this.incomingEditButton = new System.Windows.Forms.Button();
            this.incomingAddButton = new System.Windows.Forms.Button();
            this.outgoingTabPage = new System.Windows.Forms.TabPage();
            this.outgingGroupBox = new System.Windows.Forms.GroupBox();
            this.outgoingCheckIntervalSecondsLabel = new System.Windows.Forms.Label();
            this.outgoingTimerIntervalNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.outgoingTimerLabel = new System.Windows.Forms.Label();
            this.outgoingFileCheckEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this.outgoingFilesGroupBox = new System.Windows.Forms.GroupBox();
            this.outgoingListView = new System.Windows.Forms.ListView();
            this.outDescriptionColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.outFolderColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.outPatternColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.panel2 = new System.Windows.Forms.Panel();
            this.outgoingDeleteButton = new System.Windows.Forms.Button();
            this.outgoingEditButton = new System.Windows.Forms.Button();
            this.outgoingAddButton = new System.Windows.Forms.Button();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tabControl1.SuspendLayout();
            this.incomingTabPage.SuspendLayout();
            this.incomingGroupBox.SuspendLayout();
            this.panel1.SuspendLayout();
            this.outgoingTabPage.SuspendLayout();
            this.outgingGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.outgoingTimerIntervalNumericUpDown)).BeginInit();
            this.outgoingFilesGroupBox.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // applyButton
            // 
            this.applyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.applyButton.Location = new System.Drawing.Point(375, 415);
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = new System.Drawing.Size(104, 25);
            this.applyButton.TabIndex = 1;
            this.applyButton.Text = "Save &Change(s)";
            this.applyButton.UseVisualStyleBackColor = true;
            this.applyButton.Click += new System.EventHandler(this.ApplyButtonClick);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(485, 415);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 25);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.CancelButtonClick);
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.incomingTabPage);
            this.tabControl1.Controls.Add(this.outgoingTabPage);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(548, 397);
            this.tabControl1.TabIndex = 0;
            // 
            // incomingTabPage
            // 
            this.incomingTabPage.Controls.Add(this.incomingGroupBox);
            this.incomingTabPage.Location = new System.Drawing.Point(4, 22);
            this.incomingTabPage.Name = "incomingTabPage";
            this.incomingTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.incomingTabPage.Size = new System.Drawing.Size(540, 371);
            this.incomingTabPage.TabIndex = 0;
            this.incomingTabPage.Text = "Incoming Files";
            this.incomingTabPage.UseVisualStyleBackColor = true;
            // 
            // incomingGroupBox
            // 
            this.incomingGroupBox.Controls.Add(this.incomingListView);
            this.incomingGroupBox.Controls.Add(this.panel1);
            this.incomingGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.incomingGroupBox.Location = new System.Drawing.Point(3, 3);
            this.incomingGroupBox.Name = "incomingGroupBox";
            this.incomingGroupBox.Size = new System.Drawing.Size(534, 365);
            this.incomingGroupBox.TabIndex = 0;
            this.incomingGroupBox.TabStop = false;
            this.incomingGroupBox.Text = "Incoming Files";
            // 
            // incomingListView
            // 
            this.incomingListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.inDescriptionColumnHeader,
            this.inEmailSenderColumnHeader,
            this.inEmailSubjectColumnHeader});
            this.incomingListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.incomingListView.FullRowSelect = true;
            this.incomingListView.GridLines = true;
            this.incomingListView.HideSelection = false;
            this.incomingListView.Location = new System.Drawing.Point(3, 16);
            this.incomingListView.MultiSelect = false;
            this.incomingListView.Name = "incomingListView";
            this.incomingListView.Size = new System.Drawing.Size(528, 315);
            this.incomingListView.TabIndex = 0;
            this.incomingListView.UseCompatibleStateImageBehavior = false;
            this.incomingListView.View = System.Windows.Forms.View.Details;
            this.incomingListView.DoubleClick += new System.EventHandler(this.IncomingListViewDoubleClick);
            // 
            // inDescriptionColumnHeader
            // 
            this.inDescriptionColumnHeader.Text = "Description";
            this.inDescriptionColumnHeader.Width = 120;
            // 
            // inEmailSenderColumnHeader
            // 
            this.inEmailSenderColumnHeader.Text = "Email Sender";
            this.inEmailSenderColumnHeader.Width = 200;
            // 
            // inEmailSubjectColumnHeader
            // 
            this.inEmailSubjectColumnHeader.Text = "Email Subject";
            this.inEmailSubjectColumnHeader.Width = 200;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.incomingDeleteButton);
            this.panel1.Controls.Add(this.incomingEditButton);
            this.panel1.Controls.Add(this.incomingAddButton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(3, 331);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(528, 31);
            this.panel1.TabIndex = 1;
            // 
            // incomingDeleteButton
            // 
            this.incomingDeleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.incomingDeleteButton.Location = new System.Drawing.Point(450, 3);
            this.incomingDeleteButton.Name = "incomingDeleteButton";
            this.incomingDeleteButton.Size = new System.Drawing.Size(75, 23);
            this.incomingDeleteButton.TabIndex = 2;
            this.incomingDeleteButton.Text = "Delete";
            this.incomingDeleteButton.UseVisualStyleBackColor = true;
            this.incomingDeleteButton.Click += new System.EventHandler(this.IncomingDeleteButtonClick);
            // 
            // incomingEditButton
            // 
            this.incomingEditButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.incomingEditButton.Location = new System.Drawing.Point(369, 3);
            this.incomingEditButton.Name = "incomingEditButton";
            this.incomingEditButton.Size = new System.Drawing.Size(75, 23);
            this.incomingEditButton.TabIndex = 1;
            this.incomingEditButton.Text = "Edit";
            this.incomingEditButton.UseVisualStyleBackColor = true;
            this.incomingEditButton.Click += new System.EventHandler(this.IncomingEditButtonClick);
            // 
            // incomingAddButton
            // 
            this.incomingAddButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.incomingAddButton.Location = new System.Drawing.Point(288, 3);
            this.incomingAddButton.Name = "incomingAddButton";
            this.incomingAddButton.Size = new System.Drawing.Size(75, 23);
            this.incomingAddButton.TabIndex = 0;
            this.incomingAddButton.Text = "Add New";
            this.incomingAddButton.UseVisualStyleBackColor = true;
            this.incomingAddButton.Click += new System.EventHandler(this.IncomingAddButtonClick);
            // 
            // outgoingTabPage
            // 
            this.outgoingTabPage.Controls.Add(this.outgingGroupBox);
            this.outgoingTabPage.Controls.Add(this.outgoingFilesGroupBox);
            this.outgoingTabPage.Location = new System.Drawing.Point(4, 22);
            this.outgoingTabPage.Name = "outgoingTabPage";
            this.outgoingTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.outgoingTabPage.Size = new System.Drawing.Size(540, 371);
            this.outgoingTabPage.TabIndex = 1;
            this.outgoingTabPage.Text = "Outgoing Files";
            this.outgoingTabPage.UseVisualStyleBackColor = true;
            // 
            // outgingGroupBox
            // 
            this.outgingGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.outgingGroupBox.Controls.Add(this.outgoingCheckIntervalSecondsLabel);
            this.outgingGroupBox.Controls.Add(this.outgoingTimerIntervalNumericUpDown);
            this.outgingGroupBox.Controls.Add(this.outgoingTimerLabel);
            this.outgingGroupBox.Controls.Add(this.outgoingFileCheckEnabledCheckBox);
            this.outgingGroupBox.Location = new System.Drawing.Point(3, 6);
            this.outgingGroupBox.Name = "outgingGroupBox";
            this.outgingGroupBox.Size = new System.Drawing.Size(534, 77);
            this.outgingGroupBox.TabIndex = 0;
            this.outgingGroupBox.TabStop = false;
            this.outgingGroupBox.Text = "Outgoing File Checks";
            // 
            // outgoingCheckIntervalSecondsLabel
            // 
            this.outgoingCheckIntervalSecondsLabel.AutoSize = true;
            this.outgoingCheckIntervalSecondsLabel.Location = new System.Drawing.Point(201, 24);
            this.outgoingCheckIntervalSecondsLabel.Name = "outgoingCheckIntervalSecondsLabel";
            this.outgoingCheckIntervalSecondsLabel.Size = new System.Drawing.Size(53, 13);
            this.outgoingCheckIntervalSecondsLabel.TabIndex = 2;
            this.outgoingCheckIntervalSecondsLabel.Text = "(seconds)";
            // 
            // outgoingTimerIntervalNumericUpDown
            // 
            this.outgoingTimerIntervalNumericUpDown.Location = new System.Drawing.Point(142, 22);
            this.outgoingTimerIntervalNumericUpDown.Maximum = new decimal(new int[] {
            600,
            0,
            0,
            0});
            this.outgoingTimerIntervalNumericUpDown.Minimum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.outgoingTimerIntervalNumericUpDown.Name = "outgoingTimerIntervalNumericUpDown";
            this.outgoingTimerIntervalNumericUpDown.Size = new System.Drawing.Size(53, 20);
            this.outgoingTimerIntervalNumericUpDown.TabIndex = 1;
            this.outgoingTimerIntervalNumericUpDown.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            // 
            // outgoingTimerLabel
            // 
            this.outgoingTimerLabel.AutoSize = true;
            this.outgoingTimerLabel.Location = new System.Drawing.Point(10, 23);
            this.outgoingTimerLabel.Name = "outgoingTimerLabel";
            this.outgoingTimerLabel.Size = new System.Drawing.Size(126, 13);
            this.outgoingTimerLabel.TabIndex = 0;
            this.outgoingTimerLabel.Text = "&Check for new files every";
            // 
            // outgoingFileCheckEnabledCheckBox
            // 
            this.outgoingFileCheckEnabledCheckBox.AutoSize = true;
            this.outgoingFileCheckEnabledCheckBox.Location = new System.Drawing.Point(142, 48);
            this.outgoingFileCheckEnabledCheckBox.Name = "outgoingFileCheckEnabledCheckBox";
            this.outgoingFileCheckEnabledCheckBox.Size = new System.Drawing.Size(128, 17);
            this.outgoingFileCheckEnabledCheckBox.TabIndex = 3;
            this.outgoingFileCheckEnabledCheckBox.Text = "&Enable timer checks?";
            this.outgoingFileCheckEnabledCheckBox.UseVisualStyleBackColor = true;
            // 
            // outgoingFilesGroupBox
            // 
            this.outgoingFilesGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.outgoingFilesGroupBox.Controls.Add(this.outgoingListView);
            this.outgoingFilesGroupBox.Controls.Add(this.panel2);
            this.outgoingFilesGroupBox.Location = new System.Drawing.Point(3, 89);
            this.outgoingFilesGroupBox.Name = "outgoingFilesGroupBox";
            this.outgoingFilesGroupBox.Size = new System.Drawing.Size(534, 276);
            this.outgoingFilesGroupBox.TabIndex = 1;
            this.outgoingFilesGroupBox.TabStop = false;
            this.outgoingFilesGroupBox.Text = "Outgoing Files";
            // 
            // outgoingListView
            // 
            this.outgoingListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.outgoingListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.outDescriptionColumnHeader,
            this.outFolderColumnHeader,
            this.outPatternColumnHeader});
            this.outgoingListView.FullRowSelect = true;
            this.outgoingListView.GridLines = true;
            this.outgoingListView.HideSelection = false;
            this.outgoingListView.Location = new System.Drawing.Point(3, 16);
            this.outgoingListView.MultiSelect = false;
            this.outgoingListView.Name = "outgoingListView";
            this.outgoingListView.Size = new System.Drawing.Size(528, 226);
            this.outgoingListView.TabIndex = 0;
            this.outgoingListView.UseCompatibleStateImageBehavior = false;
            this.outgoingListView.View = System.Windows.Forms.View.Details;
            this.outgoingListView.DoubleClick += new System.EventHandler(this.OutgoingListViewDoubleClick);
            // 
            // outDescriptionColumnHeader
            // 
            this.outDescriptionColumnHeader.Text = "Description";
            this.outDescriptionColumnHeader.Width = 120;
            // 
            // outFolderColumnHeader
            // 
            this.outFolderColumnHeader.Text = "Folder";
            this.outFolderColumnHeader.Width = 200;
            // 
            // outPatternColumnHeader
            // 
            this.outPatternColumnHeader.Text = "File Pattern";
            this.outPatternColumnHeader.Width = 80;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.outgoingDeleteButton);
            this.panel2.Controls.Add(this.outgoingEditButton);
            this.panel2.Controls.Add(this.outgoingAddButton);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(3, 242);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(528, 31);
            this.panel2.TabIndex = 1;
            // 
            // outgoingDeleteButton
            // 
            this.outgoingDeleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.outgoingDeleteButton.Location = new System.Drawing.Point(450, 3);
            this.outgoingDeleteButton.Name = "outgoingDeleteButton";
            this.outgoingDeleteButton.Size = new System.Drawing.Size(75, 23);
            this.outgoingDeleteButton.TabIndex = 2;
            this.outgoingDeleteButton.Text = "Delete";
            this.outgoingDeleteButton.UseVisualStyleBackColor = true;
            this.outgoingDeleteButton.Click += new System.EventHandler(this.OutgoingDeleteButtonClick);
            // 
            // outgoingEditButton
            // 
            this.outgoingEditButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.outgoingEditButton.Location = new System.Drawing.Point(369, 3);
            this.outgoingEditButton.Name = "outgoingEditButton";
            this.outgoingEditButton.Size = new System.Drawing.Size(75, 23);
            this.outgoingEditButton.TabIndex = 1;
            this.outgoingEditButton.Text = "Edit";
            this.outgoingEditButton.UseVisualStyleBackColor = true;
            this.outgoingEditButton.Click += new System.EventHandler(this.OutgoingEditButtonClick);
            // 
            // outgoingAddButton
            // 
            this.outgoingAddButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.outgoingAddButton.Location = new System.Drawing.Point(288, 3);
            this.outgoingAddButton.Name = "outgoingAddButton";
            this.outgoingAddButton.Size = new System.Drawing.Size(75, 23);
            this.outgoingAddButton.TabIndex = 0;
            this.outgoingAddButton.Text = "Add New";
            this.outgoingAddButton.UseVisualStyleBackColor = true;
            this.outgoingAddButton.Click += new System.EventHandler(this.OutgoingAddButtonClick);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // AftSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(572, 452);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.applyButton);
            this.Controls.Add(this.cancelButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(580, 486);
            this.Name = "AftSettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SolnoRix - Automatic File Transfer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AftSettingsFormFormClosing);
            this.tabControl1.ResumeLayout(false);
            this.incomingTabPage.ResumeLayout(false);
            this.incomingGroupBox.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.outgoingTabPage.ResumeLayout(false);
            this.outgingGroupBox.ResumeLayout(false);
            this.outgingGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.outgoingTimerIntervalNumericUpDown)).EndInit();
            this.outgoingFilesGroupBox.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button applyButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage incomingTabPage;
        private System.Windows.Forms.GroupBox incomingGroupBox;
        private System.Windows.Forms.TabPage outgoingTabPage;
        private System.Windows.Forms.GroupBox outgingGroupBox;
        private System.Windows.Forms.GroupBox outgoingFilesGroupBox;
        private System.Windows.Forms.CheckBox outgoingFileCheckEnabledCheckBox;
        private System.Windows.Forms.NumericUpDown outgoingTimerIntervalNumericUpDown;
        private System.Windows.Forms.Label outgoingTimerLabel;
        private System.Windows.Forms.Label outgoingCheckIntervalSecondsLabel;
        private System.Windows.Forms.ListView incomingListView;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ColumnHeader inDescriptionColumnHeader;
        private System.Windows.Forms.ColumnHeader inEmailSenderColumnHeader;
        private System.Windows.Forms.Button incomingDeleteButton;
        private System.Windows.Forms.Button incomingEditButton;
        private System.Windows.Forms.Button incomingAddButton;
        private System.Windows.Forms.ListView outgoingListView;
        private System.Windows.Forms.ColumnHeader outDescriptionColumnHeader;
        private System.Windows.Forms.ColumnHeader outFolderColumnHeader;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button outgoingDeleteButton;
        private System.Windows.Forms.Button outgoingEditButton;
        private System.Windows.Forms.Button outgoingAddButton;
        private System.Windows.Forms.ColumnHeader inEmailSubjectColumnHeader;
        private System.Windows.Forms.ColumnHeader outPatternColumnHeader;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
