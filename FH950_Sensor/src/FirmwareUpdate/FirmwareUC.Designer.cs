namespace FH950_Sensor.FirmwareUpdate
{
    partial class FirmwareUC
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gbFlashImage = new System.Windows.Forms.GroupBox();
            this.lblFileName = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.cbFiles = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lblBrowseFolder = new System.Windows.Forms.Label();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.gbStatus = new System.Windows.Forms.GroupBox();
            this.lblProgressPct = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.lblFailed = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.lblTotal = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.btnStart = new System.Windows.Forms.Button();
            this.dlgBrowse = new System.Windows.Forms.FolderBrowserDialog();
            this.fileSystemWatcher1 = new System.IO.FileSystemWatcher();
            this.gbFlashImage.SuspendLayout();
            this.gbStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).BeginInit();
            this.SuspendLayout();
            // 
            // gbFlashImage
            // 
            this.gbFlashImage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbFlashImage.Controls.Add(this.lblFileName);
            this.gbFlashImage.Controls.Add(this.label4);
            this.gbFlashImage.Controls.Add(this.cbFiles);
            this.gbFlashImage.Controls.Add(this.label2);
            this.gbFlashImage.Controls.Add(this.lblBrowseFolder);
            this.gbFlashImage.Controls.Add(this.btnBrowse);
            this.gbFlashImage.Controls.Add(this.label1);
            this.gbFlashImage.Location = new System.Drawing.Point(12, 12);
            this.gbFlashImage.Name = "gbFlashImage";
            this.gbFlashImage.Size = new System.Drawing.Size(512, 129);
            this.gbFlashImage.TabIndex = 0;
            this.gbFlashImage.TabStop = false;
            this.gbFlashImage.Text = " Flash Image ";
            // 
            // lblFileName
            // 
            this.lblFileName.Location = new System.Drawing.Point(82, 85);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new System.Drawing.Size(424, 23);
            this.lblFileName.TabIndex = 10;
            this.lblFileName.Text = "File Name";
            this.lblFileName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 90);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(57, 13);
            this.label4.TabIndex = 9;
            this.label4.Text = "File Name:";
            // 
            // cbFiles
            // 
            this.cbFiles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFiles.FormattingEnabled = true;
            this.cbFiles.Location = new System.Drawing.Point(85, 52);
            this.cbFiles.Name = "cbFiles";
            this.cbFiles.Size = new System.Drawing.Size(215, 21);
            this.cbFiles.TabIndex = 8;
            this.cbFiles.SelectedIndexChanged += new System.EventHandler(this.cbFiles_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 55);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(45, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Version:";
            // 
            // lblBrowseFolder
            // 
            this.lblBrowseFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblBrowseFolder.AutoEllipsis = true;
            this.lblBrowseFolder.Location = new System.Drawing.Point(82, 18);
            this.lblBrowseFolder.Name = "lblBrowseFolder";
            this.lblBrowseFolder.Size = new System.Drawing.Size(358, 23);
            this.lblBrowseFolder.TabIndex = 6;
            this.lblBrowseFolder.Text = "Browse Directory";
            this.lblBrowseFolder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBrowse.Location = new System.Drawing.Point(446, 18);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(60, 23);
            this.btnBrowse.TabIndex = 5;
            this.btnBrowse.Text = "Browse";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(51, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Location:";
            // 
            // gbStatus
            // 
            this.gbStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbStatus.Controls.Add(this.lblProgressPct);
            this.gbStatus.Controls.Add(this.progressBar1);
            this.gbStatus.Controls.Add(this.lblFailed);
            this.gbStatus.Controls.Add(this.label6);
            this.gbStatus.Controls.Add(this.lblTotal);
            this.gbStatus.Controls.Add(this.label5);
            this.gbStatus.Location = new System.Drawing.Point(12, 156);
            this.gbStatus.Name = "gbStatus";
            this.gbStatus.Size = new System.Drawing.Size(512, 111);
            this.gbStatus.TabIndex = 1;
            this.gbStatus.TabStop = false;
            this.gbStatus.Text = " File Transfer Status ";
            // 
            // lblProgressPct
            // 
            this.lblProgressPct.Location = new System.Drawing.Point(306, 75);
            this.lblProgressPct.Name = "lblProgressPct";
            this.lblProgressPct.Size = new System.Drawing.Size(100, 23);
            this.lblProgressPct.TabIndex = 16;
            this.lblProgressPct.Text = "50.0%";
            this.lblProgressPct.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(85, 75);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(215, 23);
            this.progressBar1.TabIndex = 15;
            // 
            // lblFailed
            // 
            this.lblFailed.Location = new System.Drawing.Point(82, 49);
            this.lblFailed.Name = "lblFailed";
            this.lblFailed.Size = new System.Drawing.Size(218, 23);
            this.lblFailed.TabIndex = 14;
            this.lblFailed.Text = "Failed";
            this.lblFailed.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 54);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(38, 13);
            this.label6.TabIndex = 13;
            this.label6.Text = "Failed:";
            // 
            // lblTotal
            // 
            this.lblTotal.Location = new System.Drawing.Point(82, 26);
            this.lblTotal.Name = "lblTotal";
            this.lblTotal.Size = new System.Drawing.Size(218, 23);
            this.lblTotal.TabIndex = 12;
            this.lblTotal.Text = "Total";
            this.lblTotal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 31);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(34, 13);
            this.label5.TabIndex = 11;
            this.label5.Text = "Total:";
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(232, 273);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(75, 23);
            this.btnStart.TabIndex = 2;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // dlgBrowse
            // 
            this.dlgBrowse.Description = "Select the location of firmware image files";
            this.dlgBrowse.ShowNewFolderButton = false;
            // 
            // fileSystemWatcher1
            // 
            this.fileSystemWatcher1.NotifyFilter = System.IO.NotifyFilters.FileName;
            this.fileSystemWatcher1.SynchronizingObject = this;
            // 
            // FirmwareUC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.gbStatus);
            this.Controls.Add(this.gbFlashImage);
            this.Name = "FirmwareUC";
            this.Size = new System.Drawing.Size(538, 307);
            this.Load += new System.EventHandler(this.FirmwareUC_Load);
            this.gbFlashImage.ResumeLayout(false);
            this.gbFlashImage.PerformLayout();
            this.gbStatus.ResumeLayout(false);
            this.gbStatus.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbFlashImage;
        private System.Windows.Forms.GroupBox gbStatus;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblBrowseFolder;
        private System.Windows.Forms.ComboBox cbFiles;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblFileName;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label lblFailed;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label lblTotal;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label lblProgressPct;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.FolderBrowserDialog dlgBrowse;
        private System.IO.FileSystemWatcher fileSystemWatcher1;
    }
}
