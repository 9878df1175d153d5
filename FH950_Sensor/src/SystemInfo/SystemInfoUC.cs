namespace FH950_Sensor.SystemInfo
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using Modbus;
    using Modbus.Garlavia;

    /// <summary>
    /// System information user control.
    /// </summary>
    public partial class SystemInfoUC : UserControl, IFH950UserControl
    {
        /// <summary>
        /// Constant to enable/disable debugging.
        /// </summary>
        private const bool DebuggingEnabled = false;

        /// <summary>
        /// Used for the model number.
        /// </summary>
        private const byte Model_VelocityOnly = 0;

        /// <summary>
        /// Used for the model number.
        /// </summary>
        private const byte Model_VelocityAndLevel = 1;

        /// <summary>
        /// Reference to the owner (main form).
        /// </summary>
        private frmMain m_Owner;

        /// <summary>
        /// Reference to the polling thread.
        /// </summary>
        private SysInfoPollThread m_PollThread;

        /// <summary>
        /// True if user editing.
        /// </summary>
        private bool m_UserEditing;

        /// <summary>
        /// True if first read completed.
        /// </summary>
        private bool m_FirstReadDone;

        /// <summary>
        /// Required instance.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Initializes a new instance of the SystemInfoUC class.
        /// </summary>
        public SystemInfoUC()
        {
            InitializeComponent();
            this.cbModelNumber.Items.Add("Velocity Only");
            this.cbModelNumber.Items.Add("Velocity & Level");
        }

        /// <summary>
        /// Activates user control.
        /// </summary>
        private void SystemInfoUC_Load(object sender, EventArgs e)
        {
            m_UserEditing = false;
            m_FirstReadDone = false;
            m_Owner = this.ParentForm as frmMain;
            m_PollThread = new SysInfoPollThread(m_Owner);

            // Hook up event.
            m_PollThread.OnSystemInfoEvent += this.SystemInfoEvent;
        }

        /// <summary>
        /// Startup.
        /// </summary>
        public void Startup()
        {
            // Nothing to do.
        }

        /// <summary>
        /// Shutdown.
        /// </summary>
        public void Shutdown()
        {
            // Nothing to do.
        }

        /// <summary>
        /// Starts polling thread and activates it.
        /// </summary>
        public void Activate()
        {
            try
            {
                m_FirstReadDone = false;
                this.UseWaitCursor = true;
                m_PollThread.Start();
                while (m_PollThread.Stopped)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
            }
            finally
            {
                this.UseWaitCursor = false;
            }
        }

        /// <summary>
        /// Signal the polling thread to stop.
        /// </summary>
        public void Deactivate()
        {
            try
            {
                this.UseWaitCursor = true;
                m_PollThread.Stop();
                while (!m_PollThread.Stopped)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
            }
            finally
            {
                this.UseWaitCursor = false;
            }
        }

        /// <summary>
        /// Callback function from polling thread to update results.
        /// </summary>
        /// <param name="sysInfo">Structure of result data.</param>
        private void SystemInfoEvent(SysInfoPollThread.FH950SystemInformation sysInfo)
        {
            // Need to invoke ?
            if (this.InvokeRequired)
            {
                SysInfoPollThread.SystemInfoEventHandler eh = this.SystemInfoEvent;
                this.BeginInvoke(eh, sysInfo);
                return;
            }

            if (!m_FirstReadDone)
            {
                // Skip controls for items that cannot be changed by user.
                this.tbSerialNumber.Text = sysInfo.SerialNumber;
                this.cbModelNumber.SelectedIndex = sysInfo.ModelNumber;
                this.tbFirmwareVersion.Text = sysInfo.FirmwareVersion.ToString("0.00");
                this.tbBootVersion.Text = sysInfo.BootVersion.ToString("0.00");
                this.cbxReversedCoil.Checked = sysInfo.ReversedCoil;
                m_FirstReadDone = true;
            }

            if (m_UserEditing)
            {
                return;
            }

            DateTime itime = DateTime.Now;
            if (!this.cbxUsePCTime.Checked)
            {
                itime = sysInfo.InstrumentTime;
            }

            this.dtpDate.Value = itime;
            this.dtpTime.Value = itime;
        }

        /// <summary>
        /// Callback function for when a control is entered.  Set user editing true
        /// to stop polling from overwriting the fields.
        /// </summary>
        private void OnControlEnter(object sender, EventArgs e)
        {
            m_UserEditing = true;
        }

        /// <summary>
        /// Callback function for when a control is exited.  Set user editing false
        /// to resume polling results into the fields.
        /// </summary>
        private void OnControlExit(object sender, EventArgs e)
        {
            m_UserEditing = false;
        }

        /// <summary>
        /// Enables or disables all controls on this user interface control.
        /// </summary>
        /// <param name="bEnabled">True to enable controls, False to disable controls.</param>
        private void EnableControls(bool bEnabled)
        {
            this.btnWriteSysInfo.Enabled = bEnabled;
            this.btnWriteTime.Enabled = bEnabled;
            this.tbSerialNumber.Enabled = bEnabled;
            this.cbModelNumber.Enabled = bEnabled;
            this.cbxReversedCoil.Enabled = bEnabled;
            this.dtpDate.Enabled = bEnabled;
            this.dtpTime.Enabled = bEnabled;
            this.cbxUsePCTime.Enabled = bEnabled;
        }

        /// <summary>
        /// Handle the write System Info button.
        /// </summary>
        private void btnWriteSysInfo_Click(object sender, EventArgs e)
        {
            string serial = this.tbSerialNumber.Text.Trim();
            if (serial.Length != 12 || !serial.All(Uri.IsHexDigit))
            {
                MessageBox.Show(
                    "Invalid serial number entered.\nMust be exactly 12 hexidecimal characters.",
                    "Write System Info");
                return;
            }

            // Check to make sure a valid model code and reverse coil codes are selected.
            int model = this.cbModelNumber.SelectedIndex;
            if (model < Model_VelocityOnly || model > Model_VelocityAndLevel)
            {
                MessageBox.Show("Model number must be selected.", "Write System Info");
                return;
            }

            bool reversedCoil = this.cbxReversedCoil.Checked;

            try
            {
                this.UseWaitCursor = true;
                m_Owner.EnableControls(false);
                this.EnableControls(false);

                // Connect if needed.
                if (!m_Owner.SensorConnected)
                {
                    m_Owner.ConnectSensor();
                }

                if (!m_Owner.SensorConnected)
                {
                    MessageBox.Show("Must be connected first.", "Write System Information");
                    return;
                }

                // Deactivate reading polling thread, else the reads and writes will compete.
                this.Deactivate();
                m_Owner.SetFooterText("Writing System Information");

                ModbusErrors.ModbusErrorCodes err = this.WriteSettings(serial, (byte)model, reversedCoil);
                if (err != ModbusErrors.ModbusErrorCodes.NoError)
                {
                    MessageBox.Show("Write failed.", "Write System Information");
                }
            }
            finally
            {
                m_Owner.SetFooterText(string.Empty);
                this.Activate();
                this.EnableControls(true);
                m_Owner.EnableControls(true);
                this.UseWaitCursor = false;
            }
        }

        /// <summary>
        /// Handle the write System Time button.
        /// </summary>
        private void btnWriteTime_Click(object sender, EventArgs e)
        {
            try
            {
                this.UseWaitCursor = true;
                m_Owner.EnableControls(false);
                this.EnableControls(false);

                DateTime date = dtpDate.Value;
                DateTime time = dtpTime.Value;
                DateTime writeTime = new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second);

                // Connect if needed.
                if (!m_Owner.SensorConnected)
                {
                    m_Owner.ConnectSensor();
                }

                if (!m_Owner.SensorConnected)
                {
                    MessageBox.Show("Must be connected first.", "Write Sensor Clock");
                    return;
                }

                m_Owner.SetFooterText("Writing Clock: " + writeTime.ToString("MM/dd/yyyy hh:mm:ss tt"));

                ModbusErrors.ModbusErrorCodes err;
                lock (m_Owner.ModbusCommLock)
                {
                    try
                    {
                        err = m_Owner.ModbusComm.FH950SensorModbusMaster.WriteTime(
                                m_Owner.ModbusAddress,
                                Registers.ControllerTime,
                                false,
                                writeTime);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(
                            string.Format("Sensor clock write failed.\r\nError: {0}", ex.Message),
                            "Write Sensor Clock");
                        return;
                    }
                }

                if (err != ModbusErrors.ModbusErrorCodes.NoError)
                {
                    MessageBox.Show("Sensor clock write failed.", "Write Sensor Clock");
                }
            }
            finally
            {
                m_Owner.SetFooterText(string.Empty);
                this.EnableControls(true);
                m_Owner.EnableControls(true);
                this.UseWaitCursor = false;
            }
        }

        /// <summary>
        /// Writes settings to the sensor.
        /// </summary>
        /// <param name="serial">Serial number with exact length.</param>
        /// <param name="modelNumber">Model number.</param>
        /// <param name="reversedCoil">True if this is a reversed coil unit.</param>
        /// <returns>Modbus error code.  If the sensor refuses to allow serial numbers to be
        /// written, then it returns ModbusErrorCodes.UnknownErrorCode (15).</returns>
        private ModbusErrors.ModbusErrorCodes WriteSettings(string serial, byte modelNumber, bool reversedCoil)
        {
            ModbusErrors.ModbusErrorCodes err;
            ushort progResult;

            // Because writing the serial number is a two-step process, the serial number write register
            // is disabled in sensor during normal operation.  The serial number write register must
            // first be enabled first.
            lock (this.m_Owner.ModbusCommLock)
            {
                err = m_Owner.ModbusComm.FH950SensorModbusMaster.RunProgramSequence(
                        m_Owner.ModbusAddress,
                        ProgramSequenceCodes.EnableSerialNumberWrites.Code,
                        0,
                        5000,
                        out progResult);

                if (err == ModbusErrors.ModbusErrorCodes.NoError
                        && progResult == ProgramSequenceCodes.EnableSerialNumberWrites.Result_Successful)
                {
                    // Now write the serial.
                    if (err == ModbusErrors.ModbusErrorCodes.NoError)
                    {
                        err = this.WriteSerial(serial);
                    }

                    // Type of sensor register.
                    if (err == ModbusErrors.ModbusErrorCodes.NoError)
                    {
                        err = m_Owner.ModbusComm.FH950SensorModbusMaster.WriteUInt8(
                                m_Owner.ModbusAddress,
                                40026,
                                modelNumber);
                    }

                    // Rotation direction register.
                    if (err == ModbusErrors.ModbusErrorCodes.NoError)
                    {
                        err = m_Owner.ModbusComm.FH950SensorModbusMaster.WriteUInt8(
                                m_Owner.ModbusAddress,
                                40049,
                                (byte)(reversedCoil ? 0x01 : 0x00));
                    }

                    // Done with serial number writes.
                    m_Owner.ModbusComm.FH950SensorModbusMaster.RunProgramSequence(
                            m_Owner.ModbusAddress,
                            ProgramSequenceCodes.DisableSerialNumberWrites.Code,
                            0,
                            5000,
                            out progResult);
                }
                else if (progResult == ProgramSequenceCodes.EnableSerialNumberWrites.Result_SerialNumberWritesNotAllowed)
                {
                    // Unfortunate work around, but this is the best way to re-use the Modbus error code.
                    err = ModbusErrors.ModbusErrorCodes.UnknownErrorCode;
                }
            }

            return err;
        }

        /// <summary>
        /// Writes the serial number to the sensor.
        /// </summary>
        /// <param name="serial">Serial number to write.</param>
        /// <returns>Modbus ErrorCode.</returns>
        /// <remarks>
        /// Only call this function from WriteSettings().
        /// </remarks>
        private ModbusErrors.ModbusErrorCodes WriteSerial(string serial)
        {
            if (serial.Length != 12)
            {
                return ModbusErrors.ModbusErrorCodes._7_LengthIsWrong;
            }

            ushort[] buffer = new ushort[Registers.SerialNumberRegisterCount];
            buffer[0] = (ushort)(System.Convert.ToUInt16(serial.Substring(2, 2), 16) | System.Convert.ToUInt16(serial.Substring(0, 2), 16) << 8);
            buffer[1] = (ushort)(System.Convert.ToUInt16(serial.Substring(6, 2), 16) | System.Convert.ToUInt16(serial.Substring(4, 2), 16) << 8);
            buffer[2] = (ushort)(System.Convert.ToUInt16(serial.Substring(10, 2), 16) | System.Convert.ToUInt16(serial.Substring(8, 2), 16) << 8);
            return this.m_Owner.ModbusComm.FH950SensorModbusMaster.PresetMultipleRegisters(
                    this.m_Owner.ModbusAddress,
                    Registers.SerialNumber,
                    Registers.SerialNumberRegisterCount,
                    buffer);
        }
    }
}
