namespace SolnoRix.Client.MailServer.Admin
{
    partial class MainForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.emailTransferToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.statusToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.fileTransferToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.fileTransferToolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.fileNameToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.transferLogListView = new System.Windows.Forms.ListView();
            this.iconColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.dateTimeColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.messageColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.keepWcfAliveTimer = new System.Windows.Forms.Timer(this.components);
            this.backgroundWorkerIsTransferInProgress = new System.ComponentModel.BackgroundWorker();
            this.BottomBarPanel = new System.Windows.Forms.Panel();
            this.goToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.inboundEmailQueueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyTransferLogToClipboardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.userAccountsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewOutboundEmailQueueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.emailTransferToolStripMenuItem,
            this.viewToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Padding = new System.Windows.Forms.Padding(8, 2, 0, 2);
            this.menuStrip1.Size = new System.Drawing.Size(844, 27);
            this.menuStrip1.TabIndex = 9;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.closeToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(41, 23);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(117, 26);
            this.closeToolStripMenuItem.Text = "&Close";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.CloseToolStripMenuItemClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(114, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(117, 26);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.ExitToolStripMenuItemClick);
            // 
            // emailTransferToolStripMenuItem
            // 
            this.emailTransferToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.goToolStripMenuItem,
            this.inboundEmailQueueToolStripMenuItem,
            this.stopToolStripMenuItem,
            this.toolStripSeparator2,
            this.copyTransferLogToClipboardToolStripMenuItem});
            this.emailTransferToolStripMenuItem.Name = "emailTransferToolStripMenuItem";
            this.emailTransferToolStripMenuItem.Size = new System.Drawing.Size(106, 23);
            this.emailTransferToolStripMenuItem.Text = "Email &Transfer";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(273, 6);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.userAccountsToolStripMenuItem,
            this.toolStripSeparator3,
            this.viewOutboundEmailQueueToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(50, 23);
            this.viewToolStripMenuItem.Text = "&View";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(226, 6);
            // 
            // statusStrip1
            // 
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusToolStripStatusLabel,
            this.fileTransferToolStripStatusLabel,
            this.fileTransferToolStripProgressBar,
            this.fileNameToolStripStatusLabel});
            this.statusStrip1.Location = new System.Drawing.Point(0, 474);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Padding = new System.Windows.Forms.Padding(1, 0, 19, 0);
            this.statusStrip1.Size = new System.Drawing.Size(844, 28);
            this.statusStrip1.TabIndex = 10;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // statusToolStripStatusLabel
            // 
            this.statusToolStripStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.statusToolStripStatusLabel.Name = "statusToolStripStatusLabel";
            this.statusToolStripStatusLabel.Size = new System.Drawing.Size(59, 23);
            this.statusToolStripStatusLabel.Text = "Ready...";
            // 
            // fileTransferToolStripStatusLabel
            // 
            this.fileTransferToolStripStatusLabel.Name = "fileTransferToolStripStatusLabel";
            this.fileTransferToolStripStatusLabel.Size = new System.Drawing.Size(85, 23);
            this.fileTransferToolStripStatusLabel.Text = "File Transfer:";
            // 
            // fileTransferToolStripProgressBar
            // 
            this.fileTransferToolStripProgressBar.AutoSize = false;
            this.fileTransferToolStripProgressBar.Maximum = 1000;
            this.fileTransferToolStripProgressBar.Name = "fileTransferToolStripProgressBar";
            this.fileTransferToolStripProgressBar.Size = new System.Drawing.Size(267, 22);
            this.fileTransferToolStripProgressBar.Step = 1;
            this.fileTransferToolStripProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // fileNameToolStripStatusLabel
            // 
            this.fileNameToolStripStatusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.fileNameToolStripStatusLabel.Name = "fileNameToolStripStatusLabel";
            this.fileNameToolStripStatusLabel.Size = new System.Drawing.Size(49, 23);
            this.fileNameToolStripStatusLabel.Text = "File: ...";
            // 
            // transferLogListView
            // 
            this.transferLogListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.iconColumnHeader,
            this.dateTimeColumnHeader,
            this.messageColumnHeader});
            this.transferLogListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.transferLogListView.FullRowSelect = true;
            this.transferLogListView.GridLines = true;
            this.transferLogListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.transferLogListView.LargeImageList = this.imageList1;
            this.transferLogListView.Location = new System.Drawing.Point(0, 27);
            this.transferLogListView.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.transferLogListView.Name = "transferLogListView";
            this.transferLogListView.Size = new System.Drawing.Size(844, 447);
            this.transferLogListView.SmallImageList = this.imageList1;
            this.transferLogListView.TabIndex = 11;
            this.transferLogListView.UseCompatibleStateImageBehavior = false;
            this.transferLogListView.View = System.Windows.Forms.View.Details;
            // 
            // iconColumnHeader
            // 
            this.iconColumnHeader.Text = "";
            this.iconColumnHeader.Width = 24;
            // 
            // dateTimeColumnHeader
            // 
            this.dateTimeColumnHeader.Text = "Time";
            // 
            // messageColumnHeader
            // 
            this.messageColumnHeader.Text = "Message";
            this.messageColumnHeader.Width = 600;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
            this.imageList1.Images.SetKeyName(0, "infoBubble.bmp");
            this.imageList1.Images.SetKeyName(1, "warning.bmp");
            this.imageList1.Images.SetKeyName(2, "Error.bmp");
            // 
            // keepWcfAliveTimer
            // 
            this.keepWcfAliveTimer.Interval = 60000;
            // 
            // backgroundWorkerIsTransferInProgress
            // 
            this.backgroundWorkerIsTransferInProgress.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BackgroundWorkerIsTransferInProgressDoWork);
            this.backgroundWorkerIsTransferInProgress.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BackgroundWorkerIsTransferInProgressRunWorkerCompleted);
            // 
            // BottomBarPanel
            // 
            this.BottomBarPanel.BackgroundImage = global::SolnoRix.Client.MailServer.Admin.Resources.BottomBarImage;
            this.BottomBarPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.BottomBarPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.BottomBarPanel.Location = new System.Drawing.Point(0, 502);
            this.BottomBarPanel.Name = "BottomBarPanel";
            this.BottomBarPanel.Size = new System.Drawing.Size(844, 60);
            this.BottomBarPanel.TabIndex = 12;
            // 
            // goToolStripMenuItem
            // 
            this.goToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("goToolStripMenuItem.Image")));
            this.goToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.goToolStripMenuItem.Name = "goToolStripMenuItem";
            this.goToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F9;
            this.goToolStripMenuItem.Size = new System.Drawing.Size(276, 26);
            this.goToolStripMenuItem.Text = "&Go...";
            this.goToolStripMenuItem.Click += new System.EventHandler(this.GoToolStripMenuItemClick);
            // 
            // inboundEmailQueueToolStripMenuItem
            // 
            this.inboundEmailQueueToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("inboundEmailQueueToolStripMenuItem.Image")));
            this.inboundEmailQueueToolStripMenuItem.Name = "inboundEmailQueueToolStripMenuItem";
            this.inboundEmailQueueToolStripMenuItem.Size = new System.Drawing.Size(276, 26);
            this.inboundEmailQueueToolStripMenuItem.Text = "Get Inbound Email Listing...";
            this.inboundEmailQueueToolStripMenuItem.Click += new System.EventHandler(this.InboundEmailQueueToolStripMenuItemClick);
            // 
            // stopToolStripMenuItem
            // 
            this.stopToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("stopToolStripMenuItem.Image")));
            this.stopToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.stopToolStripMenuItem.Name = "stopToolStripMenuItem";
            this.stopToolStripMenuItem.Size = new System.Drawing.Size(276, 26);
            this.stopToolStripMenuItem.Text = "&Stop!";
            this.stopToolStripMenuItem.Click += new System.EventHandler(this.StopToolStripMenuItemClick);
            // 
            // copyTransferLogToClipboardToolStripMenuItem
            // 
            this.copyTransferLogToClipboardToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("copyTransferLogToClipboardToolStripMenuItem.Image")));
            this.copyTransferLogToClipboardToolStripMenuItem.Name = "copyTransferLogToClipboardToolStripMenuItem";
            this.copyTransferLogToClipboardToolStripMenuItem.Size = new System.Drawing.Size(276, 26);
            this.copyTransferLogToClipboardToolStripMenuItem.Text = "&Copy Transfer Log to Clipboard";
            this.copyTransferLogToClipboardToolStripMenuItem.Click += new System.EventHandler(this.CopyTransferLogToClipboardToolStripMenuItemClick);
            // 
            // userAccountsToolStripMenuItem
            // 
            this.userAccountsToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("userAccountsToolStripMenuItem.Image")));
            this.userAccountsToolStripMenuItem.Name = "userAccountsToolStripMenuItem";
            this.userAccountsToolStripMenuItem.Size = new System.Drawing.Size(229, 26);
            this.userAccountsToolStripMenuItem.Text = "&User Accounts";
            this.userAccountsToolStripMenuItem.Click += new System.EventHandler(this.UserAccountsToolStripMenuItemClick);
            // 
            // viewOutboundEmailQueueToolStripMenuItem
            // 
            this.viewOutboundEmailQueueToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("viewOutboundEmailQueueToolStripMenuItem.Image")));
            this.viewOutboundEmailQueueToolStripMenuItem.Name = "viewOutboundEmailQueueToolStripMenuItem";
            this.viewOutboundEmailQueueToolStripMenuItem.Size = new System.Drawing.Size(229, 26);
            this.viewOutboundEmailQueueToolStripMenuItem.Text = "Outbound Email Queue";
            this.viewOutboundEmailQueueToolStripMenuItem.Click += new System.EventHandler(this.ViewOutboundEmailQueueToolStripMenuItemClick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(844, 562);
            this.Controls.Add(this.transferLogListView);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.BottomBarPanel);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(10, 10);
            this.MainMenuStrip = this.menuStrip1;
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MinimumSize = new System.Drawing.Size(847, 580);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Mail Server Control";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem userAccountsToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel statusToolStripStatusLabel;
        private System.Windows.Forms.ListView transferLogListView;
        private System.Windows.Forms.ToolStripMenuItem emailTransferToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem goToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem stopToolStripMenuItem;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ColumnHeader dateTimeColumnHeader;
        private System.Windows.Forms.ColumnHeader messageColumnHeader;
        private System.Windows.Forms.ColumnHeader iconColumnHeader;
        private System.Windows.Forms.ToolStripStatusLabel fileTransferToolStripStatusLabel;
        private System.Windows.Forms.ToolStripProgressBar fileTransferToolStripProgressBar;
        private System.Windows.Forms.ToolStripStatusLabel fileNameToolStripStatusLabel;
        private System.Windows.Forms.Timer keepWcfAliveTimer;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem copyTransferLogToClipboardToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem viewOutboundEmailQueueToolStripMenuItem;
        private System.ComponentModel.BackgroundWorker backgroundWorkerIsTransferInProgress;
        private System.Windows.Forms.Panel BottomBarPanel;
        private System.Windows.Forms.ToolStripMenuItem inboundEmailQueueToolStripMenuItem;
    }
}
