namespace SolnoRix.Client.MailServer.Admin
{
    partial class InboundQueueForm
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
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(InboundQueueForm));
            this.inboxListView = new System.Windows.Forms.ListView();
            this.iconColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.dateColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.fromColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.toColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.subjectColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.sizeColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.fileColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.highPriorityButton = new System.Windows.Forms.ToolStripButton();
            this.normalPriority = new System.Windows.Forms.ToolStripButton();
            this.deleteButton = new System.Windows.Forms.ToolStripButton();
            this.okButton = new System.Windows.Forms.Button();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // inboxListView
            // 
            this.inboxListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.inboxListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.iconColumnHeader,
            this.dateColumnHeader,
            this.fromColumnHeader,
            this.toColumnHeader,
            this.subjectColumnHeader,
            this.sizeColumnHeader,
            this.fileColumnHeader});
            this.inboxListView.FullRowSelect = true;
            this.inboxListView.GridLines = true;
            this.inboxListView.HideSelection = false;
            this.inboxListView.LargeImageList = this.imageList1;
            this.inboxListView.Location = new System.Drawing.Point(0, 31);
            this.inboxListView.MultiSelect = false;
            this.inboxListView.Name = "inboxListView";
            this.inboxListView.Size = new System.Drawing.Size(692, 342);
            this.inboxListView.SmallImageList = this.imageList1;
            this.inboxListView.TabIndex = 3;
            this.inboxListView.UseCompatibleStateImageBehavior = false;
            this.inboxListView.View = System.Windows.Forms.View.Details;
            // 
            // iconColumnHeader
            // 
            this.iconColumnHeader.Text = "";
            this.iconColumnHeader.Width = 21;
            // 
            // dateColumnHeader
            // 
            this.dateColumnHeader.Text = "Date";
            this.dateColumnHeader.Width = 67;
            // 
            // fromColumnHeader
            // 
            this.fromColumnHeader.Text = "From";
            this.fromColumnHeader.Width = 124;
            // 
            // toColumnHeader
            // 
            this.toColumnHeader.Text = "To";
            this.toColumnHeader.Width = 131;
            // 
            // subjectColumnHeader
            // 
            this.subjectColumnHeader.Text = "Subject";
            this.subjectColumnHeader.Width = 185;
            // 
            // sizeColumnHeader
            // 
            this.sizeColumnHeader.Text = "Size";
            this.sizeColumnHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.sizeColumnHeader.Width = 86;
            // 
            // fileColumnHeader
            // 
            this.fileColumnHeader.Text = "File";
            this.fileColumnHeader.Width = 68;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
            this.imageList1.Images.SetKeyName(0, "Serious.bmp");
            this.imageList1.Images.SetKeyName(1, "OK.bmp");
            this.imageList1.Images.SetKeyName(2, "BuilderDialog_delete.bmp");
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.highPriorityButton,
            this.normalPriority,
            this.deleteButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(692, 25);
            this.toolStrip1.TabIndex = 5;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // highPriorityButton
            // 
            this.highPriorityButton.Image = ((System.Drawing.Image)(resources.GetObject("highPriorityButton.Image")));
            this.highPriorityButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.highPriorityButton.Name = "highPriorityButton";
            this.highPriorityButton.Size = new System.Drawing.Size(85, 22);
            this.highPriorityButton.Text = "High Priority";
            this.highPriorityButton.ToolTipText = "Use High Priority for urgent emails";
            this.highPriorityButton.Click += new System.EventHandler(this.HighPriorityButtonClick);
            // 
            // normalPriority
            // 
            this.normalPriority.Image = ((System.Drawing.Image)(resources.GetObject("normalPriority.Image")));
            this.normalPriority.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.normalPriority.Name = "normalPriority";
            this.normalPriority.Size = new System.Drawing.Size(97, 22);
            this.normalPriority.Text = "Normal Priority";
            this.normalPriority.ToolTipText = "Use Normal Priority for regular emails";
            this.normalPriority.Click += new System.EventHandler(this.NormalPriorityClick);
            // 
            // deleteButton
            // 
            this.deleteButton.Image = ((System.Drawing.Image)(resources.GetObject("deleteButton.Image")));
            this.deleteButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(58, 22);
            this.deleteButton.Text = "Delete";
            this.deleteButton.ToolTipText = "Delete the highlighted email";
            this.deleteButton.Click += new System.EventHandler(this.DeleteButtonClick);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(605, 382);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OkButtonClick);
            // 
            // InboundQueueForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(692, 411);
            this.Controls.Add(this.inboxListView);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.okButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(700, 445);
            this.Name = "InboundQueueForm";
            this.Text = "Inbound Emails";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private enum EmailActionIcon { HighPriority = 0, NormalPriority = 1, DeleteEmail = 2 }

        private System.Windows.Forms.ListView inboxListView;
        private System.Windows.Forms.ColumnHeader iconColumnHeader;
        private System.Windows.Forms.ColumnHeader dateColumnHeader;
        private System.Windows.Forms.ColumnHeader fromColumnHeader;
        private System.Windows.Forms.ColumnHeader toColumnHeader;
        private System.Windows.Forms.ColumnHeader subjectColumnHeader;
        private System.Windows.Forms.ColumnHeader sizeColumnHeader;
        private System.Windows.Forms.ColumnHeader fileColumnHeader;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.ToolStripButton highPriorityButton;
        private System.Windows.Forms.ToolStripButton deleteButton;
        private System.Windows.Forms.ToolStripButton normalPriority;
    }
}
