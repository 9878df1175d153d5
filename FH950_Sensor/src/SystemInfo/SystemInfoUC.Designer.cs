namespace FH950_Sensor.SystemInfo
{
    public partial class SystemInfoUC
    {
        private System.Windows.Forms.GroupBox gbClock;
        private System.Windows.Forms.Button btnWriteTime;
        private System.Windows.Forms.CheckBox cbxUsePCTime;
        private System.Windows.Forms.DateTimePicker dtpDate;
        private System.Windows.Forms.DateTimePicker dtpTime;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox gbSystemInfo;
        private System.Windows.Forms.TextBox tbBootVersion;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbFirmwareVersion;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbSerialNumber;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cbModelNumber;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button btnWriteSysInfo;
        private System.Windows.Forms.CheckBox cbxReversedCoil;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.gbClock = new System.Windows.Forms.GroupBox();
            this.btnWriteTime = new System.Windows.Forms.Button();
            this.cbxUsePCTime = new System.Windows.Forms.CheckBox();
            this.dtpDate = new System.Windows.Forms.DateTimePicker();
            this.dtpTime = new System.Windows.Forms.DateTimePicker();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.gbSystemInfo = new System.Windows.Forms.GroupBox();
            this.btnWriteSysInfo = new System.Windows.Forms.Button();
            this.cbxReversedCoil = new System.Windows.Forms.CheckBox();
            this.cbModelNumber = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tbBootVersion = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbFirmwareVersion = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbSerialNumber = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.gbClock.SuspendLayout();
            this.gbSystemInfo.SuspendLayout();
            this.SuspendLayout();

            // gbClock
            this.gbClock.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.gbClock.Controls.Add(this.btnWriteTime);
            this.gbClock.Controls.Add(this.cbxUsePCTime);
            this.gbClock.Controls.Add(this.dtpDate);
            this.gbClock.Controls.Add(this.dtpTime);
            this.gbClock.Controls.Add(this.label4);
            this.gbClock.Controls.Add(this.label5);
            this.gbClock.Location = new System.Drawing.Point(12, 179);
            this.gbClock.Name = "gbClock";
            this.gbClock.Size = new System.Drawing.Size(422, 109);
            this.gbClock.TabIndex = 5;
            this.gbClock.TabStop = false;
            this.gbClock.Text = " Clock ";

            // btnWriteTime
            this.btnWriteTime.Location = new System.Drawing.Point(334, 20);
            this.btnWriteTime.Name = "btnWriteTime";
            this.btnWriteTime.Size = new System.Drawing.Size(75, 23);
            this.btnWriteTime.TabIndex = 9;
            this.btnWriteTime.Text = "Write";
            this.btnWriteTime.UseVisualStyleBackColor = true;
            this.btnWriteTime.Click += new System.EventHandler(this.btnWriteTime_Click);

            // cbxUsePCTime
            this.cbxUsePCTime.AutoSize = true;
            this.cbxUsePCTime.Location = new System.Drawing.Point(142, 82);
            this.cbxUsePCTime.Name = "cbxUsePCTime";
            this.cbxUsePCTime.Size = new System.Drawing.Size(88, 17);
            this.cbxUsePCTime.TabIndex = 8;
            this.cbxUsePCTime.Text = "Use PC Time";
            this.cbxUsePCTime.UseVisualStyleBackColor = true;

            // dtpDate
            this.dtpDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpDate.Location = new System.Drawing.Point(142, 47);
            this.dtpDate.MaxDate = new System.DateTime(2099, 12, 31, 0, 0, 0, 0);
            this.dtpDate.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
            this.dtpDate.Name = "dtpDate";
            this.dtpDate.Size = new System.Drawing.Size(171, 20);
            this.dtpDate.TabIndex = 7;
            this.dtpDate.Leave += new System.EventHandler(this.OnControlExit);
            this.dtpDate.Enter += new System.EventHandler(this.OnControlEnter);

            // dtpTime
            this.dtpTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dtpTime.Location = new System.Drawing.Point(142, 21);
            this.dtpTime.MaxDate = new System.DateTime(2099, 12, 31, 0, 0, 0, 0);
            this.dtpTime.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
            this.dtpTime.Name = "dtpTime";
            this.dtpTime.ShowUpDown = true;
            this.dtpTime.Size = new System.Drawing.Size(171, 20);
            this.dtpTime.TabIndex = 6;
            this.dtpTime.Leave += new System.EventHandler(this.OnControlExit);
            this.dtpTime.Enter += new System.EventHandler(this.OnControlEnter);

            // label4
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 51);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(33, 13);
            this.label4.TabIndex = 5;
            this.label4.Text = "Date:";

            // label5
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 25);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(33, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "Time:";

            // gbSystemInfo
            this.gbSystemInfo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.gbSystemInfo.Controls.Add(this.btnWriteSysInfo);
            this.gbSystemInfo.Controls.Add(this.cbxReversedCoil);
            this.gbSystemInfo.Controls.Add(this.cbModelNumber);
            this.gbSystemInfo.Controls.Add(this.label6);
            this.gbSystemInfo.Controls.Add(this.tbBootVersion);
            this.gbSystemInfo.Controls.Add(this.label3);
            this.gbSystemInfo.Controls.Add(this.tbFirmwareVersion);
            this.gbSystemInfo.Controls.Add(this.label2);
            this.gbSystemInfo.Controls.Add(this.tbSerialNumber);
            this.gbSystemInfo.Controls.Add(this.label1);
            this.gbSystemInfo.Location = new System.Drawing.Point(12, 12);
            this.gbSystemInfo.Name = "gbSystemInfo";
            this.gbSystemInfo.Size = new System.Drawing.Size(422, 155);
            this.gbSystemInfo.TabIndex = 4;
            this.gbSystemInfo.TabStop = false;
            this.gbSystemInfo.Text = " System Info ";

            // btnWriteSysInfo
            this.btnWriteSysInfo.Location = new System.Drawing.Point(334, 24);
            this.btnWriteSysInfo.Name = "btnWriteSysInfo";
            this.btnWriteSysInfo.Size = new System.Drawing.Size(75, 23);
            this.btnWriteSysInfo.TabIndex = 11;
            this.btnWriteSysInfo.Text = "Write";
            this.btnWriteSysInfo.UseVisualStyleBackColor = true;
            this.btnWriteSysInfo.Click += new System.EventHandler(this.btnWriteSysInfo_Click);

            // cbxReversedCoil
            this.cbxReversedCoil.AutoSize = true;
            this.cbxReversedCoil.Location = new System.Drawing.Point(142, 129);
            this.cbxReversedCoil.Name = "cbxReversedCoil";
            this.cbxReversedCoil.Size = new System.Drawing.Size(92, 17);
            this.cbxReversedCoil.TabIndex = 10;
            this.cbxReversedCoil.Text = "Reversed Coil";
            this.cbxReversedCoil.UseVisualStyleBackColor = true;

            // cbModelNumber
            this.cbModelNumber.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbModelNumber.FormattingEnabled = true;
            this.cbModelNumber.Location = new System.Drawing.Point(142, 50);
            this.cbModelNumber.Name = "cbModelNumber";
            this.cbModelNumber.Size = new System.Drawing.Size(171, 21);
            this.cbModelNumber.TabIndex = 9;

            // label6
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 53);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(39, 13);
            this.label6.TabIndex = 7;
            this.label6.Text = "Model:";

            // tbBootVersion
            this.tbBootVersion.Location = new System.Drawing.Point(142, 103);
            this.tbBootVersion.Name = "tbBootVersion";
            this.tbBootVersion.ReadOnly = true;
            this.tbBootVersion.Size = new System.Drawing.Size(171, 20);
            this.tbBootVersion.TabIndex = 6;

            // label3
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 106);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(70, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Boot Version:";

            // tbFirmwareVersion
            this.tbFirmwareVersion.Location = new System.Drawing.Point(142, 77);
            this.tbFirmwareVersion.Name = "tbFirmwareVersion";
            this.tbFirmwareVersion.ReadOnly = true;
            this.tbFirmwareVersion.Size = new System.Drawing.Size(171, 20);
            this.tbFirmwareVersion.TabIndex = 4;

            // label2
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 80);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(90, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Firmware Version:";

            // tbSerialNumber
            this.tbSerialNumber.Location = new System.Drawing.Point(142, 24);
            this.tbSerialNumber.MaxLength = 12;
            this.tbSerialNumber.Name = "tbSerialNumber";
            this.tbSerialNumber.Size = new System.Drawing.Size(171, 20);
            this.tbSerialNumber.TabIndex = 1;

            // label1
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 27);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(76, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Serial Number:";

            // SystemInfoUC
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbClock);
            this.Controls.Add(this.gbSystemInfo);
            this.Name = "SystemInfoUC";
            this.Size = new System.Drawing.Size(452, 302);
            this.Load += new System.EventHandler(this.SystemInfoUC_Load);
            this.gbClock.ResumeLayout(false);
            this.gbClock.PerformLayout();
            this.gbSystemInfo.ResumeLayout(false);
            this.gbSystemInfo.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
