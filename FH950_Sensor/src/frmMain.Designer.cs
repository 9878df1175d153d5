namespace FH950_Sensor
{
    partial class frmMain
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

        private void InitializeComponent()
        {
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnConnect = new System.Windows.Forms.ToolStripButton();
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tpRealTime = new System.Windows.Forms.TabPage();
            this.realTimeUC = new FH950_Sensor.RealTime.RealTimeUC();
            this.tpSystemInfo = new System.Windows.Forms.TabPage();
            this.systemInfoUC = new FH950_Sensor.SystemInfo.SystemInfoUC();
            this.tpProgram = new System.Windows.Forms.TabPage();
            this.programUC = new FH950_Sensor.Programming.ProgramUC();
            this.tpFirmware = new System.Windows.Forms.TabPage();
            this.firmwareUC = new FH950_Sensor.FirmwareUpdate.FirmwareUC();
            this.tpEventLog = new System.Windows.Forms.TabPage();
            this.eventLogUC = new FH950_Sensor.EventLog.EventLogUC();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblFooter = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStrip1.SuspendLayout();
            this.tabMain.SuspendLayout();
            this.tpRealTime.SuspendLayout();
            this.tpSystemInfo.SuspendLayout();
            this.tpProgram.SuspendLayout();
            this.tpFirmware.SuspendLayout();
            this.tpEventLog.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnConnect});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1000, 25);
            this.toolStrip1.TabIndex = 0;
            // 
            // btnConnect
            // 
            this.btnConnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(56, 22);
            this.btnConnect.Text = "Connect";
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // tabMain
            // 
            this.tabMain.Controls.Add(this.tpRealTime);
            this.tabMain.Controls.Add(this.tpSystemInfo);
            this.tabMain.Controls.Add(this.tpProgram);
            this.tabMain.Controls.Add(this.tpFirmware);
            this.tabMain.Controls.Add(this.tpEventLog);
            this.tabMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabMain.Location = new System.Drawing.Point(0, 25);
            this.tabMain.Name = "tabMain";
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Size = new System.Drawing.Size(1000, 653);
            this.tabMain.TabIndex = 1;
            this.tabMain.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabMain_Selecting);
            this.tabMain.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabMain_Selected);
            this.tabMain.Deselected += new System.Windows.Forms.TabControlEventHandler(this.tabMain_Deselected);
            // 
            // tpRealTime
            // 
            this.tpRealTime.Controls.Add(this.realTimeUC);
            this.tpRealTime.Location = new System.Drawing.Point(4, 22);
            this.tpRealTime.Name = "tpRealTime";
            this.tpRealTime.Size = new System.Drawing.Size(992, 627);
            this.tpRealTime.TabIndex = 0;
            this.tpRealTime.Text = "Real Time";
            this.tpRealTime.UseVisualStyleBackColor = true;
            // 
            // realTimeUC
            // 
            this.realTimeUC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.realTimeUC.Location = new System.Drawing.Point(0, 0);
            this.realTimeUC.Name = "realTimeUC";
            this.realTimeUC.TabIndex = 0;
            // 
            // tpSystemInfo
            // 
            this.tpSystemInfo.Controls.Add(this.systemInfoUC);
            this.tpSystemInfo.Location = new System.Drawing.Point(4, 22);
            this.tpSystemInfo.Name = "tpSystemInfo";
            this.tpSystemInfo.Size = new System.Drawing.Size(992, 627);
            this.tpSystemInfo.TabIndex = 1;
            this.tpSystemInfo.Text = "System Info";
            this.tpSystemInfo.UseVisualStyleBackColor = true;
            // 
            // systemInfoUC
            // 
            this.systemInfoUC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.systemInfoUC.Location = new System.Drawing.Point(0, 0);
            this.systemInfoUC.Name = "systemInfoUC";
            this.systemInfoUC.TabIndex = 0;
            // 
            // tpProgram
            // 
            this.tpProgram.Controls.Add(this.programUC);
            this.tpProgram.Location = new System.Drawing.Point(4, 22);
            this.tpProgram.Name = "tpProgram";
            this.tpProgram.Size = new System.Drawing.Size(992, 627);
            this.tpProgram.TabIndex = 2;
            this.tpProgram.Text = "Program";
            this.tpProgram.UseVisualStyleBackColor = true;
            // 
            // programUC
            // 
            this.programUC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.programUC.Location = new System.Drawing.Point(0, 0);
            this.programUC.Name = "programUC";
            this.programUC.TabIndex = 0;
            // 
            // tpFirmware
            // 
            this.tpFirmware.Controls.Add(this.firmwareUC);
            this.tpFirmware.Location = new System.Drawing.Point(4, 22);
            this.tpFirmware.Name = "tpFirmware";
            this.tpFirmware.Size = new System.Drawing.Size(992, 627);
            this.tpFirmware.TabIndex = 3;
            this.tpFirmware.Text = "Firmware Update";
            this.tpFirmware.UseVisualStyleBackColor = true;
            // 
            // firmwareUC
            // 
            this.firmwareUC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.firmwareUC.Location = new System.Drawing.Point(0, 0);
            this.firmwareUC.Name = "firmwareUC";
            this.firmwareUC.TabIndex = 0;
            // 
            // tpEventLog
            // 
            this.tpEventLog.Controls.Add(this.eventLogUC);
            this.tpEventLog.Location = new System.Drawing.Point(4, 22);
            this.tpEventLog.Name = "tpEventLog";
            this.tpEventLog.Size = new System.Drawing.Size(992, 627);
            this.tpEventLog.TabIndex = 4;
            this.tpEventLog.Text = "Event Log";
            this.tpEventLog.UseVisualStyleBackColor = true;
            // 
            // eventLogUC
            // 
            this.eventLogUC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.eventLogUC.Location = new System.Drawing.Point(0, 0);
            this.eventLogUC.Name = "eventLogUC";
            this.eventLogUC.TabIndex = 0;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblFooter});
            this.statusStrip1.Location = new System.Drawing.Point(0, 678);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1000, 22);
            this.statusStrip1.TabIndex = 2;
            // 
            // lblFooter
            // 
            this.lblFooter.Name = "lblFooter";
            this.lblFooter.Size = new System.Drawing.Size(985, 17);
            this.lblFooter.Spring = true;
            this.lblFooter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 700);
            this.Controls.Add(this.tabMain);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.statusStrip1);
            this.Name = "frmMain";
            this.Text = "FH950 Sensor";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tabMain.ResumeLayout(false);
            this.tpRealTime.ResumeLayout(false);
            this.tpSystemInfo.ResumeLayout(false);
            this.tpProgram.ResumeLayout(false);
            this.tpFirmware.ResumeLayout(false);
            this.tpEventLog.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnConnect;
        private System.Windows.Forms.TabControl tabMain;
        private System.Windows.Forms.TabPage tpRealTime;
        private FH950_Sensor.RealTime.RealTimeUC realTimeUC;
        private System.Windows.Forms.TabPage tpSystemInfo;
        private FH950_Sensor.SystemInfo.SystemInfoUC systemInfoUC;
        private System.Windows.Forms.TabPage tpProgram;
        private FH950_Sensor.Programming.ProgramUC programUC;
        private System.Windows.Forms.TabPage tpFirmware;
        private FH950_Sensor.FirmwareUpdate.FirmwareUC firmwareUC;
        private System.Windows.Forms.TabPage tpEventLog;
        private FH950_Sensor.EventLog.EventLogUC eventLogUC;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel lblFooter;
    }
}
