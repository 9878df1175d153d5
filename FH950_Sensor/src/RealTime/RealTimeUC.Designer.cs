namespace FH950_Sensor.RealTime
{
    partial class RealTimeUC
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
            this.btnStop = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.cbQueryInterval = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lvData = new System.Windows.Forms.ListView();
            this.colStatus = new System.Windows.Forms.ColumnHeader();
            this.cbxAutoScroll = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblFailed = new System.Windows.Forms.Label();
            this.lblTotal = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblLogFolder = new System.Windows.Forms.LinkLabel();
            this.lvDataAvg = new System.Windows.Forms.ListView();
            this.caStatus = new System.Windows.Forms.ColumnHeader();
            this.gbFiltering = new System.Windows.Forms.GroupBox();
            this.lblFixedPointProg = new System.Windows.Forms.Label();
            this.pbFixedPointProg = new System.Windows.Forms.ProgressBar();
            this.cbRC = new System.Windows.Forms.ComboBox();
            this.rbRC = new System.Windows.Forms.RadioButton();
            this.cbFixedPointAvg = new System.Windows.Forms.ComboBox();
            this.rbFixedPointAvg = new System.Windows.Forms.RadioButton();
            this.cbMovingAvg = new System.Windows.Forms.ComboBox();
            this.rbMovingAvg = new System.Windows.Forms.RadioButton();
            this.cbLoggingOption = new System.Windows.Forms.ComboBox();
            this.cbxLogToFile = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.lblSensorLogs = new System.Windows.Forms.LinkLabel();
            this.label6 = new System.Windows.Forms.Label();
            this.lblSensorMsg = new System.Windows.Forms.Label();
            System.Windows.Forms.ColumnHeader colTime = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader colLevel = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader colLevelCheck = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader colVelocity = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader colMagCheck = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader colCondPct = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader colTemp = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader colLevel32 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader colLevelVolts = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader colVelPlus = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader colVelMinus = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader colVelSum = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader colCond = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader colTempADC = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader colFreq = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader colLevel24 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader caTime = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader caLevel = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader caLevelCheck = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader caVelocity = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader caMagCheck = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader caCondPct = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader caTemp = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader caLevel32 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader caLevel24 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader caLevelVolts = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader caVelPlus = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader caVelMinus = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader caVelSum = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader caCond = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader caTempADC = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader caFreq = new System.Windows.Forms.ColumnHeader();
            this.gbFiltering.SuspendLayout();
            this.SuspendLayout();
            // 
            // colTime
            // 
            colTime.Text = "Time";
            colTime.Width = 160;
            // 
            // colLevel
            // 
            colLevel.Text = "Lvl (in)";
            colLevel.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            colLevel.Width = 75;
            // 
            // colLevelCheck
            // 
            colLevelCheck.Text = "Lvl Ck (ADC)";
            colLevelCheck.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            colLevelCheck.Width = 100;
            // 
            // colVelocity
            // 
            colVelocity.Text = "Vel (fps)";
            colVelocity.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            colVelocity.Width = 80;
            // 
            // colMagCheck
            // 
            colMagCheck.Text = "Mag Ck (ADC)";
            colMagCheck.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            colMagCheck.Width = 100;
            // 
            // colCondPct
            // 
            colCondPct.Text = "Cond (%)";
            colCondPct.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            colCondPct.Width = 75;
            // 
            // colTemp
            // 
            colTemp.Text = "Temp (C)";
            colTemp.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            colTemp.Width = 75;
            // 
            // colLevel32
            // 
            colLevel32.Text = "Lvl32 (ADC)";
            colLevel32.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            colLevel32.Width = 95;
            // 
            // colLevelVolts
            // 
            colLevelVolts.Text = "Lvl (V)";
            colLevelVolts.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            colLevelVolts.Width = 80;
            // 
            // colVelPlus
            // 
            colVelPlus.Text = "Vel+ (ADC)";
            colVelPlus.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            colVelPlus.Width = 85;
            // 
            // colVelMinus
            // 
            colVelMinus.Text = "Vel- (ADC)";
            colVelMinus.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            colVelMinus.Width = 85;
            // 
            // colVelSum
            // 
            colVelSum.Text = "Vel Sum (ADC)";
            colVelSum.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            colVelSum.Width = 110;
            // 
            // colCond
            // 
            colCond.Text = "Cond";
            colCond.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            colCond.Width = 85;
            // 
            // colTempADC
            // 
            colTempADC.Text = "Temp (ADC)";
            colTempADC.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            colTempADC.Width = 85;
            // 
            // colFreq
            // 
            colFreq.Text = "Freq (Hz)";
            colFreq.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            colFreq.Width = 80;
            // 
            // colLevel24
            // 
            colLevel24.Text = "Lvl24 (ADC)";
            colLevel24.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            colLevel24.Width = 95;
            // 
            // caTime
            // 
            caTime.Text = "Time";
            caTime.Width = 160;
            // 
            // caLevel
            // 
            caLevel.Text = "Lvl (in)";
            caLevel.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            caLevel.Width = 75;
            // 
            // caLevelCheck
            // 
            caLevelCheck.Text = "Lvl Ck (ADC)";
            caLevelCheck.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            caLevelCheck.Width = 100;
            // 
            // caVelocity
            // 
            caVelocity.Text = "Vel (fps)";
            caVelocity.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            caVelocity.Width = 80;
            // 
            // caMagCheck
            // 
            caMagCheck.Text = "Mag Ck (ADC)";
            caMagCheck.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            caMagCheck.Width = 100;
            // 
            // caCondPct
            // 
            caCondPct.Text = "Cond (%)";
            caCondPct.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            caCondPct.Width = 75;
            // 
            // caTemp
            // 
            caTemp.Text = "Temp (C)";
            caTemp.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            caTemp.Width = 75;
            // 
            // caLevel32
            // 
            caLevel32.Text = "Lvl32 (ADC)";
            caLevel32.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            caLevel32.Width = 95;
            // 
            // caLevel24
            // 
            caLevel24.Text = "Lvl24 (ADC)";
            caLevel24.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            caLevel24.Width = 95;
            // 
            // caLevelVolts
            // 
            caLevelVolts.Text = "Lvl (V)";
            caLevelVolts.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            caLevelVolts.Width = 80;
            // 
            // caVelPlus
            // 
            caVelPlus.Text = "Vel+ (ADC)";
            caVelPlus.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            caVelPlus.Width = 85;
            // 
            // caVelMinus
            // 
            caVelMinus.Text = "Vel- (ADC)";
            caVelMinus.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            caVelMinus.Width = 85;
            // 
            // caVelSum
            // 
            caVelSum.Text = "Vel Sum (ADC)";
            caVelSum.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            caVelSum.Width = 110;
            // 
            // caCond
            // 
            caCond.Text = "Cond";
            caCond.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            caCond.Width = 85;
            // 
            // caTempADC
            // 
            caTempADC.Text = "Temp (ADC)";
            caTempADC.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            caTempADC.Width = 85;
            // 
            // caFreq
            // 
            caFreq.Text = "Freq (Hz)";
            caFreq.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            caFreq.Width = 80;
            // 
            // btnStop
            // 
            this.btnStop.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnStop.Location = new System.Drawing.Point(357, 442);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(75, 23);
            this.btnStop.TabIndex = 15;
            this.btnStop.Text = "Stop";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // btnStart
            // 
            this.btnStart.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnStart.Location = new System.Drawing.Point(263, 442);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(75, 23);
            this.btnStart.TabIndex = 14;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // cbQueryInterval
            // 
            this.cbQueryInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbQueryInterval.FormattingEnabled = true;
            this.cbQueryInterval.Location = new System.Drawing.Point(98, 6);
            this.cbQueryInterval.Name = "cbQueryInterval";
            this.cbQueryInterval.Size = new System.Drawing.Size(111, 21);
            this.cbQueryInterval.TabIndex = 18;
            this.cbQueryInterval.SelectedIndexChanged += new System.EventHandler(this.cbQueryInterval_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(76, 13);
            this.label2.TabIndex = 17;
            this.label2.Text = "Query Interval:";
            // 
            // lvData
            // 
            this.lvData.AllowColumnReorder = true;
            this.lvData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvData.CausesValidation = false;
            this.lvData.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            colTime,
            colLevel,
            colLevelCheck,
            colVelocity,
            colMagCheck,
            colCondPct,
            colCond,
            colTemp,
            colLevel32,
            colLevel24,
            colLevelVolts,
            colVelPlus,
            colVelMinus,
            colVelSum,
            colTempADC,
            colFreq,
            this.colStatus});
            this.lvData.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lvData.FullRowSelect = true;
            this.lvData.GridLines = true;
            this.lvData.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvData.Location = new System.Drawing.Point(3, 271);
            this.lvData.MultiSelect = false;
            this.lvData.Name = "lvData";
            this.lvData.ShowGroups = false;
            this.lvData.Size = new System.Drawing.Size(688, 161);
            this.lvData.TabIndex = 19;
            this.lvData.UseCompatibleStateImageBehavior = false;
            this.lvData.View = System.Windows.Forms.View.Details;
            // 
            // colStatus
            // 
            this.colStatus.Text = "Status";
            this.colStatus.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.colStatus.Width = 80;
            // 
            // cbxAutoScroll
            // 
            this.cbxAutoScroll.AutoSize = true;
            this.cbxAutoScroll.Checked = true;
            this.cbxAutoScroll.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbxAutoScroll.Location = new System.Drawing.Point(225, 8);
            this.cbxAutoScroll.Name = "cbxAutoScroll";
            this.cbxAutoScroll.Size = new System.Drawing.Size(77, 17);
            this.cbxAutoScroll.TabIndex = 20;
            this.cbxAutoScroll.Text = "Auto Scroll";
            this.cbxAutoScroll.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(559, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(34, 13);
            this.label1.TabIndex = 21;
            this.label1.Text = "Total:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(555, 19);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(38, 13);
            this.label3.TabIndex = 22;
            this.label3.Text = "Failed:";
            this.label3.Click += new System.EventHandler(this.label3_Click);
            // 
            // lblFailed
            // 
            this.lblFailed.Location = new System.Drawing.Point(599, 21);
            this.lblFailed.Name = "lblFailed";
            this.lblFailed.Size = new System.Drawing.Size(89, 13);
            this.lblFailed.TabIndex = 24;
            this.lblFailed.Text = "0";
            // 
            // lblTotal
            // 
            this.lblTotal.Location = new System.Drawing.Point(599, 3);
            this.lblTotal.Name = "lblTotal";
            this.lblTotal.Size = new System.Drawing.Size(92, 13);
            this.lblTotal.TabIndex = 23;
            this.lblTotal.Text = "0";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(16, 34);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(77, 13);
            this.label4.TabIndex = 25;
            this.label4.Text = "Realtime Logs:";
            // 
            // lblLogFolder
            // 
            this.lblLogFolder.AutoEllipsis = true;
            this.lblLogFolder.Location = new System.Drawing.Point(98, 34);
            this.lblLogFolder.Name = "lblLogFolder";
            this.lblLogFolder.Size = new System.Drawing.Size(529, 23);
            this.lblLogFolder.TabIndex = 26;
            this.lblLogFolder.TabStop = true;
            this.lblLogFolder.Text = "linkLabel1";
            this.lblLogFolder.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblLogFolder_LinkClicked);
            // 
            // lvDataAvg
            // 
            this.lvDataAvg.AllowColumnReorder = true;
            this.lvDataAvg.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvDataAvg.CausesValidation = false;
            this.lvDataAvg.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            caTime,
            caLevel,
            caLevelCheck,
            caVelocity,
            caMagCheck,
            caCondPct,
            caCond,
            caTemp,
            caLevel32,
            caLevel24,
            caLevelVolts,
            caVelPlus,
            caVelMinus,
            caVelSum,
            caTempADC,
            caFreq,
            this.caStatus});
            this.lvDataAvg.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lvDataAvg.FullRowSelect = true;
            this.lvDataAvg.GridLines = true;
            this.lvDataAvg.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvDataAvg.Location = new System.Drawing.Point(3, 203);
            this.lvDataAvg.MultiSelect = false;
            this.lvDataAvg.Name = "lvDataAvg";
            this.lvDataAvg.ShowGroups = false;
            this.lvDataAvg.Size = new System.Drawing.Size(688, 62);
            this.lvDataAvg.TabIndex = 27;
            this.lvDataAvg.UseCompatibleStateImageBehavior = false;
            this.lvDataAvg.View = System.Windows.Forms.View.Details;
            // 
            // caStatus
            // 
            this.caStatus.Text = "Status";
            this.caStatus.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.caStatus.Width = 80;
            // 
            // gbFiltering
            // 
            this.gbFiltering.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbFiltering.Controls.Add(this.lblFixedPointProg);
            this.gbFiltering.Controls.Add(this.pbFixedPointProg);
            this.gbFiltering.Controls.Add(this.cbRC);
            this.gbFiltering.Controls.Add(this.rbRC);
            this.gbFiltering.Controls.Add(this.cbFixedPointAvg);
            this.gbFiltering.Controls.Add(this.rbFixedPointAvg);
            this.gbFiltering.Controls.Add(this.cbMovingAvg);
            this.gbFiltering.Controls.Add(this.rbMovingAvg);
            this.gbFiltering.Location = new System.Drawing.Point(19, 100);
            this.gbFiltering.Name = "gbFiltering";
            this.gbFiltering.Size = new System.Drawing.Size(654, 97);
            this.gbFiltering.TabIndex = 28;
            this.gbFiltering.TabStop = false;
            this.gbFiltering.Text = " Filtering ";
            // 
            // lblFixedPointProg
            // 
            this.lblFixedPointProg.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFixedPointProg.Location = new System.Drawing.Point(306, 36);
            this.lblFixedPointProg.Name = "lblFixedPointProg";
            this.lblFixedPointProg.Size = new System.Drawing.Size(326, 13);
            this.lblFixedPointProg.TabIndex = 9;
            this.lblFixedPointProg.Text = "0";
            this.lblFixedPointProg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblFixedPointProg.Visible = false;
            // 
            // pbFixedPointProg
            // 
            this.pbFixedPointProg.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pbFixedPointProg.Location = new System.Drawing.Point(306, 52);
            this.pbFixedPointProg.Name = "pbFixedPointProg";
            this.pbFixedPointProg.Size = new System.Drawing.Size(326, 11);
            this.pbFixedPointProg.TabIndex = 8;
            this.pbFixedPointProg.Visible = false;
            // 
            // cbRC
            // 
            this.cbRC.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbRC.FormattingEnabled = true;
            this.cbRC.Location = new System.Drawing.Point(206, 69);
            this.cbRC.Name = "cbRC";
            this.cbRC.Size = new System.Drawing.Size(77, 21);
            this.cbRC.TabIndex = 5;
            // 
            // rbRC
            // 
            this.rbRC.AutoSize = true;
            this.rbRC.Location = new System.Drawing.Point(19, 73);
            this.rbRC.Name = "rbRC";
            this.rbRC.Size = new System.Drawing.Size(40, 17);
            this.rbRC.TabIndex = 4;
            this.rbRC.TabStop = true;
            this.rbRC.Text = "RC";
            this.rbRC.UseVisualStyleBackColor = true;
            this.rbRC.CheckedChanged += new System.EventHandler(this.OnFilterModeChanged);
            // 
            // cbFixedPointAvg
            // 
            this.cbFixedPointAvg.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFixedPointAvg.FormattingEnabled = true;
            this.cbFixedPointAvg.Location = new System.Drawing.Point(206, 42);
            this.cbFixedPointAvg.Name = "cbFixedPointAvg";
            this.cbFixedPointAvg.Size = new System.Drawing.Size(77, 21);
            this.cbFixedPointAvg.TabIndex = 3;
            // 
            // rbFixedPointAvg
            // 
            this.rbFixedPointAvg.AutoSize = true;
            this.rbFixedPointAvg.Location = new System.Drawing.Point(19, 46);
            this.rbFixedPointAvg.Name = "rbFixedPointAvg";
            this.rbFixedPointAvg.Size = new System.Drawing.Size(120, 17);
            this.rbFixedPointAvg.TabIndex = 2;
            this.rbFixedPointAvg.Text = "Fixed Point Average";
            this.rbFixedPointAvg.UseVisualStyleBackColor = true;
            this.rbFixedPointAvg.CheckedChanged += new System.EventHandler(this.OnFilterModeChanged);
            // 
            // cbMovingAvg
            // 
            this.cbMovingAvg.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMovingAvg.FormattingEnabled = true;
            this.cbMovingAvg.Location = new System.Drawing.Point(206, 15);
            this.cbMovingAvg.Name = "cbMovingAvg";
            this.cbMovingAvg.Size = new System.Drawing.Size(77, 21);
            this.cbMovingAvg.TabIndex = 1;
            // 
            // rbMovingAvg
            // 
            this.rbMovingAvg.AutoSize = true;
            this.rbMovingAvg.Checked = true;
            this.rbMovingAvg.Location = new System.Drawing.Point(19, 19);
            this.rbMovingAvg.Name = "rbMovingAvg";
            this.rbMovingAvg.Size = new System.Drawing.Size(103, 17);
            this.rbMovingAvg.TabIndex = 0;
            this.rbMovingAvg.TabStop = true;
            this.rbMovingAvg.Text = "Moving Average";
            this.rbMovingAvg.UseVisualStyleBackColor = true;
            this.rbMovingAvg.CheckedChanged += new System.EventHandler(this.OnFilterModeChanged);
            // 
            // cbLoggingOption
            // 
            this.cbLoggingOption.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLoggingOption.FormattingEnabled = true;
            this.cbLoggingOption.Items.AddRange(new object[] {
            "Raw",
            "Filtered",
            "Sensor"});
            this.cbLoggingOption.Location = new System.Drawing.Point(445, 6);
            this.cbLoggingOption.Name = "cbLoggingOption";
            this.cbLoggingOption.Size = new System.Drawing.Size(103, 21);
            this.cbLoggingOption.TabIndex = 30;
            // 
            // cbxLogToFile
            // 
            this.cbxLogToFile.AutoSize = true;
            this.cbxLogToFile.Location = new System.Drawing.Point(325, 8);
            this.cbxLogToFile.Name = "cbxLogToFile";
            this.cbxLogToFile.Size = new System.Drawing.Size(75, 17);
            this.cbxLogToFile.TabIndex = 31;
            this.cbxLogToFile.Text = "Log to File";
            this.cbxLogToFile.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(411, 9);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(28, 13);
            this.label5.TabIndex = 32;
            this.label5.Text = "Log:";
            // 
            // lblSensorLogs
            // 
            this.lblSensorLogs.AutoEllipsis = true;
            this.lblSensorLogs.Location = new System.Drawing.Point(98, 57);
            this.lblSensorLogs.Name = "lblSensorLogs";
            this.lblSensorLogs.Size = new System.Drawing.Size(529, 23);
            this.lblSensorLogs.TabIndex = 34;
            this.lblSensorLogs.TabStop = true;
            this.lblSensorLogs.Text = "linkLabel1";
            this.lblSensorLogs.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblSensorLogs_LinkClicked);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(16, 57);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(69, 13);
            this.label6.TabIndex = 33;
            this.label6.Text = "Sensor Logs:";
            // 
            // lblSensorMsg
            // 
            this.lblSensorMsg.AutoSize = true;
            this.lblSensorMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSensorMsg.ForeColor = System.Drawing.Color.Red;
            this.lblSensorMsg.Location = new System.Drawing.Point(98, 80);
            this.lblSensorMsg.Name = "lblSensorMsg";
            this.lblSensorMsg.Size = new System.Drawing.Size(360, 13);
            this.lblSensorMsg.TabIndex = 35;
            this.lblSensorMsg.Text = "Query Interval must be less than 2 seconds to log Sensor data";
            this.lblSensorMsg.Visible = false;
            // 
            // RealTimeUC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblSensorMsg);
            this.Controls.Add(this.lblSensorLogs);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.cbxLogToFile);
            this.Controls.Add(this.cbLoggingOption);
            this.Controls.Add(this.gbFiltering);
            this.Controls.Add(this.lvDataAvg);
            this.Controls.Add(this.lblLogFolder);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.lblFailed);
            this.Controls.Add(this.lblTotal);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbxAutoScroll);
            this.Controls.Add(this.lvData);
            this.Controls.Add(this.cbQueryInterval);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.btnStart);
            this.Name = "RealTimeUC";
            this.Size = new System.Drawing.Size(694, 478);
            this.Load += new System.EventHandler(this.RealTimeUC_Load);
            this.gbFiltering.ResumeLayout(false);
            this.gbFiltering.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.ComboBox cbQueryInterval;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListView lvData;
        private System.Windows.Forms.CheckBox cbxAutoScroll;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblFailed;
        private System.Windows.Forms.Label lblTotal;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.LinkLabel lblLogFolder;
        private System.Windows.Forms.ListView lvDataAvg;
        private System.Windows.Forms.GroupBox gbFiltering;
        private System.Windows.Forms.RadioButton rbMovingAvg;
        private System.Windows.Forms.ComboBox cbMovingAvg;
        private System.Windows.Forms.ComboBox cbRC;
        private System.Windows.Forms.RadioButton rbRC;
        private System.Windows.Forms.ComboBox cbFixedPointAvg;
        private System.Windows.Forms.RadioButton rbFixedPointAvg;
        private System.Windows.Forms.ProgressBar pbFixedPointProg;
        private System.Windows.Forms.Label lblFixedPointProg;
        private System.Windows.Forms.ComboBox cbLoggingOption;
        private System.Windows.Forms.CheckBox cbxLogToFile;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ColumnHeader colStatus;
        private System.Windows.Forms.ColumnHeader caStatus;
        private System.Windows.Forms.LinkLabel lblSensorLogs;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label lblSensorMsg;
    }
}
