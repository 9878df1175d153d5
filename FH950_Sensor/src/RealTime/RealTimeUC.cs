/*
 * Shows live sensor readings in a raw list and a one-row filtered list, and can write them to
 * tab-separated log files. Poll-thread data events only enqueue readings. A below-normal-priority
 * worker drains that queue and hands each reading to the UI thread with BeginInvoke. There,
 * RealTimeDataHandler formats the reading into the shared m_RTDataStrings array, applies the
 * chosen filter and refreshes both lists. Start writes log headers, then starts the worker before
 * the poll thread; Deactivate stops both and waits for them before closing the logs. Settings are
 * restored on Load and saved in Shutdown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Collections;
using System.Diagnostics;
using Modbus;
using Modbus.Garlavia;
using Modbus.Garlavia.FH950.Sensor;
using Modbus.Garlavia.FH950.Sensor.Calibration;
using static FH950_Sensor.RealTime.RealtimeCommon;

namespace FH950_Sensor.RealTime
{
    public partial class RealTimeUC : UserControl,IFH950UserControl
    {
        /// <summary>
        /// Once the raw list holds more than this many rows, the oldest RowRemoveCount rows are
        /// dropped in a single batch before the next row is added.
        /// </summary>
        private const int MaxDataRowCount = 10000;
        /// <summary>
        /// Rows removed per trim. At 10001 rows, the trim leaves 7501, and adding the new row makes
        /// 7502.
        /// </summary>
        private const int RowRemoveCount = 2500;
        /// <summary>
        /// Row limit given to both LogFile instances through MaxRowCount.
        /// </summary>
        private const int MaxLogFileRows = 65000;
        /// <summary>
        /// Tab separator shared by the header column names and every data row, which matches the
        /// ".tsv" extension set on both log files.
        /// </summary>
        private const char LogFileDelim = '\t';
        /// <summary>
        /// Formatted values for one reading, indexed by the RT_ constants from RealtimeCommon. The
        /// raw path, the filters, the log writer and both list views all read and overwrite this
        /// one array on the UI thread, so its contents depend on which step ran last.
        /// </summary>
        private string[] m_RTDataStrings;
        private frmMain m_Owner;
        /// <summary>
        /// Source of readings: its OnDataEvent feeds m_Queue, and its QueryInterval follows the
        /// interval combo box.
        /// </summary>
        private RealTimePollThread m_Thread;
        /// <summary>
        /// Hand-off buffer between the poll thread's data event and the worker thread that drains
        /// it.
        /// </summary>
        private ThreadSafeQueue<FH950RealTimeData> m_Queue;
        private Thread m_ProcessQueueThread;
        /// <summary>
        /// Signature used with BeginInvoke so that RealTimeDataHandler runs on the UI thread.
        /// </summary>
        private delegate void RealTimeDataMethod(FH950RealTimeData data);
        /// <summary>
        /// The values are cast to byte and saved in the FilterMethod setting, so reordering them
        /// changes how saved settings are read back.
        /// </summary>
        public enum eFilterMode
        {
            MovingAverage,
            FixedPointAverage,
            RC,
        }
        /// <summary>
        /// Compared to cbLoggingOption.SelectedIndex, so the order must match the combo items Raw,
        /// Filtered and Sensor.
        /// </summary>
        private enum eLoggingOptions
        {
            Raw,
            Filtered,
            Sensor
        }

        public RealTimeUC()
        {
            InitializeComponent();
            // Moving average window choices 1 to 10. The default index 4 used in Load selects 5.
            for (short i = 1; i <= 10; i++)
                cbMovingAvg.Items.Add(i);
            // Fixed-point average durations 1 to 480. AverageCount multiplies the selected value
            // by readings per second.
            for (short i = 1; i <= 480; i++)
                cbFixedPointAvg.Items.Add(i);
            // RC time constants 2 to 20, used as count in GetRCDataStrings.
            for (short i = 2; i <= 20; i++)
                cbRC.Items.Add(i);
            // The averaged list has exactly one row, created here and overwritten in place for
            // each filtered result. It needs one subitem per column after the first, because
            // RealTimeDataHandler writes them by index.
            m_AvgListItem = lvDataAvg.Items.Add(string.Empty);
            for (short i = 1; i < lvDataAvg.Columns.Count; i++)
                m_AvgListItem.SubItems.Add(string.Empty);
            m_RTDataStrings = new string[RT_DataCount];
            // Builds the path <Personal folder>/FH950_Sensor/RealTimeLogs with the platform
            // separator.
            m_LogPath = string.Format("{0}{1}FH950_Sensor{1}RealTimeLogs",
                Environment.GetFolderPath(Environment.SpecialFolder.Personal), Path.DirectorySeparatorChar);
            lblLogFolder.Text = m_LogPath;
            m_LogFile = new LogFile(m_LogPath);
            m_LogFile.MaxRowCount = MaxLogFileRows;
            m_LogFile.FileExtension = ".tsv";

            // Sensor logs go to a sibling folder, SensorLogs, and use their own LogFile with the
            // same row limit and extension.
            m_SensorLogPath = string.Format("{0}{1}FH950_Sensor{1}SensorLogs",
                Environment.GetFolderPath(Environment.SpecialFolder.Personal), Path.DirectorySeparatorChar);
            lblSensorLogs.Text = m_SensorLogPath;
            m_SensorLogFile = new LogFile(m_SensorLogPath);
            m_SensorLogFile.MaxRowCount = MaxLogFileRows;
            m_SensorLogFile.FileExtension = ".tsv";
            
            // m_Queue crosses threads, so it is a ThreadSafeQueue. m_AvgQueue is used only on the
            // UI thread inside RealTimeDataHandler.
            m_Queue = new ThreadSafeQueue<FH950RealTimeData>();
            m_AvgQueue = new Queue<FH950RealTimeData>();

        }

        private void RealTimeUC_Load(object sender, EventArgs e)
        {
            // The owner form supplies the Modbus connection and lock, so the poll thread is
            // created here and not in the constructor, because ParentForm is not set until the
            // control is on a form.
            m_Owner = ParentForm as frmMain;
            m_Thread = new RealTimePollThread(m_Owner);
            m_Thread.OnDataEvent += OnDataEvent;
            btnStop.Enabled = false;
            // Interval choices in milliseconds. The fallback index 2 selects 1000 ms.
            cbQueryInterval.Items.Add(new IvalObj(250));
            cbQueryInterval.Items.Add(new IvalObj(500));
            cbQueryInterval.Items.Add(new IvalObj(1000));
            cbQueryInterval.Items.Add(new IvalObj(2000));
            cbQueryInterval.Items.Add(new IvalObj(5000));
            cbQueryInterval.Items.Add(new IvalObj(10000));
            // A negative saved index means no value has been stored, so the default is used.
            // Setting SelectedIndex fires cbQueryInterval_SelectedIndexChanged, which also sets
            // m_Thread.QueryInterval.
            if (Properties.Settings.Default.QueryIntervalIdx >= 0)
                cbQueryInterval.SelectedIndex = Properties.Settings.Default.QueryIntervalIdx;
            else
                cbQueryInterval.SelectedIndex = 2;
            cbxAutoScroll.Checked = Properties.Settings.Default.AutoScroll;
            cbxLogToFile.Checked = Properties.Settings.Default.LogToFile;
            if (Properties.Settings.Default.LoggingOption >= 0)
                cbLoggingOption.SelectedIndex = Properties.Settings.Default.LoggingOption;
            else
                cbLoggingOption.SelectedIndex = 0;

            if (Properties.Settings.Default.MovingAvgIdx >= 0)
                cbMovingAvg.SelectedIndex = Properties.Settings.Default.MovingAvgIdx;
            else
                cbMovingAvg.SelectedIndex = 4;
            if (Properties.Settings.Default.FixedPtAvgIdx >= 0)
                cbFixedPointAvg.SelectedIndex = Properties.Settings.Default.FixedPtAvgIdx;
            else
                cbFixedPointAvg.SelectedIndex = 4;
            if (Properties.Settings.Default.RCIdx >= 0)
                cbRC.SelectedIndex = Properties.Settings.Default.RCIdx;
            else
                cbRC.SelectedIndex = 0;
            // FilterMethod holds a byte cast from eFilterMode. Any value that is neither
            // FixedPointAverage nor RC falls back to moving average.
            switch (Properties.Settings.Default.FilterMethod)
            {
                case ((byte)RealTimeUC.eFilterMode.FixedPointAverage):
                    rbFixedPointAvg.Checked = true;
                    break;
                case ((byte)RealTimeUC.eFilterMode.RC):
                    rbRC.Checked = true;
                    break;
                default:
                    rbMovingAvg.Checked = true;
                    break;
            }
            m_Thread.QueryInterval = ((IvalObj)cbQueryInterval.SelectedItem).Interval;
            // The warning shows when sensor logging is selected but the interval is 2 s or more.
            // RealTimeDataHandler writes sensor rows only below 2000 ms. It is recomputed only
            // here and in the interval handler.
            lblSensorMsg.Visible = (m_Thread.QueryInterval >= 2000) && (cbLoggingOption.SelectedIndex == (byte)eLoggingOptions.Sensor);
        }

        /// <summary>
        /// Startup work happens in the constructor and the Load handler.
        /// </summary>
        public void Startup()
        {
        }

        /// <summary>
        /// Saves each control's current state so that RealTimeUC_Load can restore it next time. The
        /// filter radio buttons are stored as one eFilterMode byte.
        /// </summary>
        public void Shutdown()
        {
            Properties.Settings.Default.QueryIntervalIdx = cbQueryInterval.SelectedIndex;
            Properties.Settings.Default.AutoScroll = cbxAutoScroll.Checked;
            Properties.Settings.Default.LogToFile = cbxLogToFile.Checked;
            Properties.Settings.Default.LoggingOption = cbLoggingOption.SelectedIndex;
            Properties.Settings.Default.MovingAvgIdx = cbMovingAvg.SelectedIndex;
            Properties.Settings.Default.FixedPtAvgIdx = cbFixedPointAvg.SelectedIndex;
            Properties.Settings.Default.RCIdx = cbRC.SelectedIndex;
            if (rbFixedPointAvg.Checked)
                Properties.Settings.Default.FilterMethod = (byte)RealTimeUC.eFilterMode.FixedPointAverage;
            else if (rbRC.Checked)
                Properties.Settings.Default.FilterMethod = (byte)RealTimeUC.eFilterMode.RC;
            else
                Properties.Settings.Default.FilterMethod = (byte)RealTimeUC.eFilterMode.MovingAverage;
            Properties.Settings.Default.Save();
        }

        public void Activate()
        {
        }

        /// <summary>
        /// Also used as the error path of btnStart_Click, so it must cope with threads that never
        /// started, relying on both stop flags already being true.
        /// </summary>
        public void Deactivate()
        {
            try
            {
                btnStop.Enabled = false;
                UseWaitCursor = true;
                m_Thread.Stop();
                // The worker checks this flag once per loop pass, so it can take up to one 100 ms
                // sleep to notice.
                ProcessQueueStopping = true;
                // Waits until both the poll thread and the worker report stopped. DoEvents keeps
                // the UI thread pumping messages, so queued RealTimeDataHandler calls can still
                // run during the wait.
                while (!m_Thread.Stopped || !ProcessQueueStopped)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
            }
            finally
            {
                // The finally block closes the logs and resets the progress display even if
                // stopping throws.
                m_LogFile.CloseLogFile();
                m_SensorLogFile.CloseLogFile();
                btnStart.Enabled = true;
                UseWaitCursor = false;
                lblFixedPointProg.Text = "0";
                pbFixedPointProg.Value = 0;
            }
        }

        /// <summary>
        /// Resets all per-run state, then starts a new worker. If a worker is still running, it
        /// returns without clearing anything.
        /// </summary>
        private void StartProcessQueueThread()
        {
            if (!ProcessQueueStopped)
                return;
            // The RC filter blends each new reading with this prior value, so every run starts
            // again from it.
            m_PriorRCReading = new FH950RealTimeData(); //Initialize data to 0
            pbFixedPointProg.Value = 0;
            // The bar maximum is the sample count for the current filter. For a fixed-point
            // average of 5 s at 250 ms, that is 20.
            pbFixedPointProg.Maximum = AverageCount;
            m_AvgQueue.Clear();
            lblTotal.Text = "0";
            lblFailed.Text = "0";
            m_Queue.Clear();
            lvData.Items.Clear();
            for (short i = 0; i < m_AvgListItem.SubItems.Count; i++)
                m_AvgListItem.SubItems[i].Text = string.Empty;
            // The first valid reading of the run becomes the base for sensor log indexes.
            m_FirstReading = true;
            // Both flags are cleared before the thread starts, so Deactivate cannot see a stale
            // stopped state.
            ProcessQueueStopping = false;
            ProcessQueueStopped = false;
            m_ProcessQueueThread = new Thread(ProcessQueueMethod);
            m_ProcessQueueThread.Priority = ThreadPriority.BelowNormal;
            m_ProcessQueueThread.Start();
        }

        //Object containing the query interval to display
        private class IvalObj
        {
            /// <summary>
            /// Wraps an interval in milliseconds so the combo box can show readable text.
            /// </summary>
            public IvalObj(int interval)
            {
                Interval = interval;
            }
            public int Interval { get; private set; }
            /// <summary>
            /// Values under 1000 show as milliseconds and the rest as seconds: 250 shows as "250
            /// mSec" and 2000 as "2 sec".
            /// </summary>
            public override string ToString()
            {
                if (Interval < 1000)
                    return string.Format("{0} mSec", Interval);
                else
                    return string.Format("{0} sec", Interval / 1000f);
            }
        }
        //Stop flags for process queue thread
        private object m_PQPropLock = new object();
        /// <summary>
        /// Both flags are written by one thread and read by another: the UI thread and the worker
        /// thread. Every access goes through m_PQPropLock via the properties below.
        /// </summary>
        private bool m_ProcessQueueStopping;
        private bool ProcessQueueStopping
        {
            get { lock (m_PQPropLock) { return m_ProcessQueueStopping; } }
            set { lock (m_PQPropLock) { m_ProcessQueueStopping = value; } }
        }
        /// <summary>
        /// Starts true because no worker exists yet. StartProcessQueueThread depends on this to
        /// start the first worker.
        /// </summary>
        private bool m_ProcessQueueStopped = true;
        private bool ProcessQueueStopped
        {
            get { lock (m_PQPropLock) { return m_ProcessQueueStopped; } }
            set { lock (m_PQPropLock) { m_ProcessQueueStopped = value; } }
        }

        /// <summary>
        /// Builds the header text for both log files from the logging mode and from device data
        /// read over Modbus. It must run before logging starts, because the header is taken from
        /// FileHeader.
        /// </summary>
        private void GetLogFileHeaders()
        {
            //Header for logging to file
            StringBuilder sb = new StringBuilder();
            string sLogMode;
            string sSN;
            ModbusErrors.ModbusErrorCodes errorCode;
            ushort[] values;
            FH950SensorCalFile calFile;
            short i;

            // Holding the owner's Modbus lock keeps these reads from interleaving with other
            // traffic on the shared connection.
            lock (m_Owner.ModbusCommLock)
            {
                switch (cbLoggingOption.SelectedIndex)
                {
                    case ((byte)eLoggingOptions.Raw):
                        sLogMode = "Raw";
                        break;
                    case ((byte)eLoggingOptions.Filtered):
                        sLogMode = "Filtered";
                        break;
                    case ((byte)eLoggingOptions.Sensor):
                        sLogMode = "Sensor";
                        break;
                    default:
                        sLogMode = "???";
                        break;
                }
                // If a read fails, the header still gets its line, with an empty value, so the
                // layout stays the same.
                errorCode = m_Owner.ModbusComm.FH950SensorModbusMaster.ReadSerialNumber(
                    m_Owner.ModbusAddress, out sSN);
                if (errorCode != ModbusErrors.ModbusErrorCodes.NoError)
                    sSN = string.Empty;
                sb.AppendFormat("\"S/N: {0}\"\r\n", sSN);
                values = new ushort[1];
                errorCode = m_Owner.ModbusComm.FH950SensorModbusMaster.ReadHoldingRegisters(
                    m_Owner.ModbusAddress, Registers.AppCodeVersion, 2, ref values);
                if (errorCode == ModbusErrors.ModbusErrorCodes.NoError)
                    sb.AppendFormat("\"Firmware Version: {0:0.00}\"\r\n", values[0] / 100f);
                else
                    sb.AppendFormat("\"Firmware Version: \"\r\n");
                errorCode = m_Owner.ModbusComm.FH950SensorModbusMaster.ReadCalibrationFile(
                    m_Owner.ModbusAddress, out calFile);
                if (errorCode == ModbusErrors.ModbusErrorCodes.NoError)
                {
                    sb.AppendFormat("\"Calibration File Version: {0}\"\r\n", calFile.BodyFormat);
                    sb.AppendFormat("\"Calibrated: {0}\"\r\n", calFile.CalibrationTime.ToString("g"));
                    sb.AppendFormat("\"Level Cal Valid: {0}\"\r\n", calFile.LevelCalibrationValid);
                    sb.AppendFormat("\"Level Gain Term 1: {0:0.0000E+00}\"\r\n", calFile.LevelGainTerm1);
                    sb.AppendFormat("\"Level Gain Term 2: {0:0.0000E+00}\"\r\n", calFile.LevelGainTerm2);
                    sb.AppendFormat("\"Level Gain Term 3: {0:0.0000E+00}\"\r\n", calFile.LevelGainTerm3);
                    sb.AppendFormat("\"Level Offset Term 1: {0:0.0000E+00}\"\r\n", calFile.LevelOffsetTerm1);
                    sb.AppendFormat("\"Level Offset Term 2: {0:0.0000E+00}\"\r\n", calFile.LevelOffsetTerm2);
                    sb.AppendFormat("\"Level Offset Term 3: {0:0.0000E+00}\"\r\n", calFile.LevelOffsetTerm3);
                    sb.AppendFormat("\"Velocity Cal Valid: {0}\"\r\n", calFile.VelocityCalibrationValid);
                    sb.AppendFormat("\"Velocity Table Size: {0}\"\r\n", calFile.VelocityTable.Count);
                    i = 1;
                    // Lists each velocity calibration point, numbered from 1, with its target and
                    // its counts.
                    foreach (FH950CalPoint point in calFile.VelocityTable)
                    {
                        sb.AppendFormat("\"Rec# {0} - Target: {1:F6} (fps) - Actual: {2:F6} (cnt)\"\r\n", 
                            i++, point.Value, point.Counts);
                    }
                }
                else
                    sb.Append("\"Could not read calibration file.\"\r\n");
            }
            // A blank line separates the device details from the column names.
            sb.Append("\r\n");
            // The column names are listed in the order the RT_ values are written by
            // GetLogFileRowData, so this order must match the RT_ index order.
            StringBuilder tsvHeader = new StringBuilder();
            tsvHeader.Append("\"PCTime\"");
            tsvHeader.AppendFormat("{0}\"MedianFilterSize\"{0}\"CalibratedLevel\"{0}\"LevelCheckADC\"", LogFileDelim);
            tsvHeader.AppendFormat("{0}\"CalibratedVelocity\"{0}\"MagnetCheckADC\"", LogFileDelim);
            tsvHeader.AppendFormat("{0}\"Cond%\"{0}\"CondValue\"", LogFileDelim);
            tsvHeader.AppendFormat("{0}\"Temperature\"", LogFileDelim);
            tsvHeader.AppendFormat("{0}\"LevelADC32\"", LogFileDelim);
            tsvHeader.AppendFormat("{0}\"LevelADC24\"", LogFileDelim);
            tsvHeader.AppendFormat("{0}\"LevelVolts\"", LogFileDelim);
            tsvHeader.AppendFormat("{0}\"Velocity+ADC\"", LogFileDelim);
            tsvHeader.AppendFormat("{0}\"Velocity-ADC\"", LogFileDelim);
            tsvHeader.AppendFormat("{0}\"VelocitySumADC\"", LogFileDelim);
            tsvHeader.AppendFormat("{0}\"TemperatureADC\"", LogFileDelim);
            tsvHeader.AppendFormat("{0}\"LineFrequency\"", LogFileDelim);
            tsvHeader.AppendFormat("{0}\"StatusField\"", LogFileDelim);
            
            StringBuilder header = new StringBuilder();
            header.AppendFormat("\"Logging: {0}\"\r\n", sLogMode);
            header.Append(sb.ToString());
            header.Append(tsvHeader.ToString());
            // The real-time log header adds the logging-mode line and the column names around the
            // shared device details.
            m_LogFile.FileHeader = header.ToString();

            // The builder is reused for the sensor log. That header has the device details and two
            // columns instead of the real-time column names.
            header.Length = 0;
            header.Append(sb.ToString());
            header.AppendFormat("\"Index (mS)\"{0}\"Vel Sum\"", LogFileDelim);
            m_SensorLogFile.FileHeader = header.ToString();
        }

        /// <summary>
        /// Joins every entry of m_RTDataStrings with tabs into one row, in RT_ index order,
        /// matching the header columns.
        /// </summary>
        private string GetLogFileRowData()
        {
            StringBuilder sb = new StringBuilder();
            for (short i = 0; i < RT_DataCount; i++)
            {
                if (i > 0)
                    sb.Append(LogFileDelim);
                sb.Append(m_RTDataStrings[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes 15 lines per reading, one for each VelocitySum element, each indexed relative to
        /// the run's first valid reading. With a base of 1000 and a reading index of 1030, the
        /// lines are numbered 30 to 44.
        /// </summary>
        private string GetSensorLogFileRowData(FH950RealTimeData data)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 15; i++)
            {
                if (i > 0)
                    sb.Append("\r\n");
                sb.AppendFormat("{0}{1}{2}", data.MeasurementIndex - m_BaseMeasurementIndex + i, LogFileDelim, data.VelocitySum[i]);
            }
            return sb.ToString();
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            // A fixed-point average needs whole readings per second for AverageCount, so intervals
            // above 1 s are refused.
            if (FilterMode == eFilterMode.FixedPointAverage && m_Thread.QueryInterval > 1000)
            {
                MessageBox.Show("When using \"Fixed Point Averaging\", the \"Query Interval\" must be 1 second or less.",
                    "Real Time");
                return;
            }
            // Tries to connect once, then gives up if the owner still reports no connection.
            if (!m_Owner.SensorConnected)
                m_Owner.ConnectSensor();
            if (!m_Owner.SensorConnected)
            {
                MessageBox.Show("Must be connected first", "Real Time");
                return;
            }
            try
            {
                UseWaitCursor = true;
                btnStart.Enabled = false;
                // The filter, interval and logging controls are locked while running, because the
                // handler reads them for every reading.
                gbFiltering.Enabled = false;
                cbQueryInterval.Enabled = false;
                cbLoggingOption.Enabled = false;
                // The headers are set before either thread starts, so the first logged row follows
                // its header. The worker starts before the poll thread, so no event is enqueued
                // before the queue is cleared.
                GetLogFileHeaders();
                StartProcessQueueThread();
                m_Thread.Start();
            }
            catch(Exception ex)
            {
                // Any failure stops whatever did start and unlocks the settings again.
                Deactivate();
                gbFiltering.Enabled = true;
                cbQueryInterval.Enabled = true;
                cbLoggingOption.Enabled = true;
                MessageBox.Show(ex.Message, "Real Time");
            }
            finally
            {
                btnStop.Enabled = true;
                UseWaitCursor = false;
            }
        }

        /// <summary>
        /// Stops polling and processing, then unlocks the settings. The finally block re-enables
        /// the controls even if Deactivate throws.
        /// </summary>
        private void btnStop_Click(object sender, EventArgs e)
        {
            try
            {
                btnStop.Enabled = false;
                Deactivate();
            }
            finally
            {
                btnStart.Enabled = true;
                gbFiltering.Enabled = true;
                cbQueryInterval.Enabled = true;
                cbLoggingOption.Enabled = true;
            }
        }

        /// <summary>
        /// Moving average, fixed point average, or RC averaging?
        /// </summary>
        private eFilterMode FilterMode
        {
            get
            {
                if (rbFixedPointAvg.Checked)
                    return eFilterMode.FixedPointAverage;
                else if (rbRC.Checked)
                    return eFilterMode.RC;
                else
                    return eFilterMode.MovingAverage;
            }
        }

        /// <summary>
        /// Count for moving- or fixed point averaging
        /// </summary>
        private ushort AverageCount
        {
            // Fixed-point: selected seconds multiplied by readings per second, e.g. 5 × (1000 /
            // 250) = 20 readings. RC returns 2, which only sizes the progress bar. Moving average
            // returns the window size directly.
            get
            {
                if (FilterMode == eFilterMode.FixedPointAverage)
                    return (ushort)(Convert.ToUInt16(cbFixedPointAvg.SelectedItem) *
                        (1000d / ((IvalObj)cbQueryInterval.SelectedItem).Interval));
                else if (FilterMode == eFilterMode.RC)
                    return 2;
                return Convert.ToUInt16(cbMovingAvg.SelectedItem);
            }
        }

        /// <summary>
        /// Shared by all three radio buttons. The progress display applies only to the fixed-point
        /// average.
        /// </summary>
        private void OnFilterModeChanged(object sender, EventArgs e)
        {
            pbFixedPointProg.Visible = rbFixedPointAvg.Checked;
            lblFixedPointProg.Visible = rbFixedPointAvg.Checked;
        }

        private void cbQueryInterval_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_Thread.QueryInterval = ((IvalObj)cbQueryInterval.SelectedItem).Interval;
            lblSensorMsg.Visible = (m_Thread.QueryInterval >= 2000) && (cbLoggingOption.SelectedIndex == (byte)eLoggingOptions.Sensor);
        }

        /// <summary>
        /// Only enqueues, so that the poll thread never waits on the UI.
        /// </summary>
        private void OnDataEvent(FH950RealTimeData data)
        {
            m_Queue.Enqueue(data);
        }

        /// <summary>
        /// Drains m_Queue one reading per pass and posts each to the UI thread without waiting.
        /// Exceptions inside a pass are swallowed so the loop keeps running. The finally block
        /// always sets the stopped flag, which Deactivate waits for.
        /// </summary>
        private void ProcessQueueMethod()
        {
            try
            {
                while (!ProcessQueueStopping)
                {
                    try
                    {
                        if (m_Queue.Count > 0)
                        {
                            FH950RealTimeData data = m_Queue.Dequeue();
                            this.BeginInvoke(new RealTimeDataMethod(RealTimeDataHandler), data);
                        }
                        else
                            Thread.Sleep(100);
                    }
                    catch { }
                }
            }
            finally
            {
                ProcessQueueStopped = true;
            }
        }
        /// <summary>
        /// Running RC filter state: each field holds the last filtered value that the next reading
        /// is blended with.
        /// </summary>
        private FH950RealTimeData m_PriorRCReading;

        /// <summary>
        /// First-order RC smoothing. delta = sec / (sec + count). At 1 s with count 2, delta is
        /// 1/3, so the output is one third of the new value plus two thirds of the previous output.
        /// Every entry is cleared first, including the time entry, which the caller restores.
        /// </summary>
        private void GetRCDataStrings(FH950RealTimeData curData)
        {
            byte count = Convert.ToByte(cbRC.SelectedItem);
            float sec = ((IvalObj)cbQueryInterval.SelectedItem).Interval / 1000f;
            float result;
            float delta = sec / (sec + count);
            for (int i = 0; i < RT_DataCount; i++)
            {
                m_RTDataStrings[i] = string.Empty;
                switch (i)
                {
                    // The median filter size and the status field are passed through unfiltered.
                    case (RT_MedianFilterSize):
                        result = curData.MedianFilterSize;
                        m_PriorRCReading.MedianFilterSize = Convert.ToUInt16(result);
                        m_RTDataStrings[i] = result.ToString();
                        break;
                    case (RT_CalibratedLevel):
                        result = (delta * curData.CalibratedLevel) + ((1 - delta) * m_PriorRCReading.CalibratedLevel);
                        m_PriorRCReading.CalibratedLevel = result;
                        m_RTDataStrings[i] = result.ToString("F3");
                        break;
                    case (RT_CalibratedVelocity):
                        result = (delta * curData.CalibratedVelocity) + ((1 - delta) * m_PriorRCReading.CalibratedVelocity);
                        m_PriorRCReading.CalibratedVelocity = result;
                        m_RTDataStrings[i] = result.ToString("F3");
                        break;
                    case (RT_ConductivityPct):
                        result = (delta * curData.ConductivityPct) + ((1 - delta) * m_PriorRCReading.ConductivityPct);
                        m_PriorRCReading.ConductivityPct = result;
                        m_RTDataStrings[i] = result.ToString("F2");
                        break;
                    case (RT_ConductivityVal):
                        result = (delta * curData.ConductivityValue) + ((1 - delta) * m_PriorRCReading.ConductivityValue);
                        m_PriorRCReading.ConductivityValue = result;
                        m_RTDataStrings[i] = result.ToString("F3");
                        break;
                    case (RT_Temperature):
                        result = (delta * curData.Temperature) + ((1 - delta) * m_PriorRCReading.Temperature);
                        m_PriorRCReading.Temperature = result;
                        m_RTDataStrings[i] = result.ToString("F1");
                        break;
                    case (RT_LevelADC32):
                        result = (delta * curData.LevelADC32) + ((1 - delta) * m_PriorRCReading.LevelADC32);
                        // Integer fields are stored back truncated, so the next blend starts from
                        // the integer part.
                        m_PriorRCReading.LevelADC32 = (uint)result;
                        // Here the ADC values are formatted in hex, while the raw path in
                        // RealTimeDataHandler uses decimal.
                        m_RTDataStrings[i] = ((uint)result).ToString("X8");
                        break;
                    case (RT_VelocityPlusADC):
                        result = (delta * curData.VelocityPlusADC) + ((1 - delta) * m_PriorRCReading.VelocityPlusADC);
                        m_PriorRCReading.VelocityPlusADC = (ushort)result;
                        m_RTDataStrings[i] = ((uint)result).ToString("X4");
                        break;
                    case (RT_VelocityMinusADC):
                        result = (delta * curData.VelocityMinusADC) + ((1 - delta) * m_PriorRCReading.VelocityMinusADC);
                        m_PriorRCReading.VelocityMinusADC = (ushort)result;
                        m_RTDataStrings[i] = ((uint)result).ToString("X4");
                        break;
                    case (RT_VelocitySumADC):
                        result = (delta * curData.VelocitySumADC) + ((1 - delta) * m_PriorRCReading.VelocitySumADC);
                        m_PriorRCReading.VelocitySumADC = (int)result;
                        m_RTDataStrings[i] = ((int)result).ToString("D");
                        break;
                    case (RT_TemperatureADC):
                        result = (delta * curData.TemperatureADC) + ((1 - delta) * m_PriorRCReading.TemperatureADC);
                        m_PriorRCReading.TemperatureADC = (ushort)result;
                        m_RTDataStrings[i] = ((uint)result).ToString("X4");
                        break;
                    case (RT_MagnetCheckADC):
                        result = (delta * curData.MagnetCheckADC) + ((1 - delta) * m_PriorRCReading.MagnetCheckADC);
                        m_PriorRCReading.MagnetCheckADC = (ushort)result;
                        m_RTDataStrings[i] = ((uint)result).ToString("X4");
                        break;
                    case (RT_LevelCheckADC):
                        result = (delta * curData.LevelCheckADC) + ((1 - delta) * m_PriorRCReading.LevelCheckADC);
                        m_PriorRCReading.LevelCheckADC = (ushort)result;
                        m_RTDataStrings[i] = ((uint)result).ToString("X4");
                        break;
                    case (RT_LevelADC24):
                        result = (delta * curData.LevelADC24) + ((1 - delta) * m_PriorRCReading.LevelADC24);
                        m_PriorRCReading.LevelADC24 = (uint)result;
                        m_RTDataStrings[i] = ((uint)result).ToString("X8");
                        break;
                    case (RT_LevelVolts):
                        result = (delta * curData.LevelVoltage) + ((1 - delta) * m_PriorRCReading.LevelVoltage);
                        m_PriorRCReading.LevelVoltage = result;
                        m_RTDataStrings[i] = result.ToString("F6");
                        break;
                    case (RT_LineFrequency):
                        // Line frequency is not blended. Values other than 50 Hz and 60 Hz leave
                        // an empty string.
                        switch (curData.LineFrequency)
                        {
                            case (eLineFrequency.Line50Hz):
                                m_RTDataStrings[i] = "50Hz";
                                break;
                            case (eLineFrequency.Line60Hz):
                                m_RTDataStrings[i] = "60Hz";
                                break;
                        }
                        break;
                    case (RT_StatusField):
                        result = curData.StatusField;
                        m_PriorRCReading.StatusField = Convert.ToUInt16(result);
                        m_RTDataStrings[i] = result.ToString();
                        break;
                }
            }
        }

        /// <summary>
        /// Averages each numeric field over the given readings, using a double sum. Integer ADC
        /// averages are truncated and shown in hex. The median filter size, line frequency and
        /// status field are taken from the first reading. An empty array clears every entry, and
        /// the time entry is always cleared, so the caller sets it again.
        /// </summary>
        private void GetAvgDataStrings(FH950RealTimeData[] arData)
        {
            short i,j;
            double sum;
            for (int iIdx = 0; iIdx < RT_DataCount; iIdx++)
            {
                m_RTDataStrings[iIdx] = string.Empty;
                // Guards every case against an empty array.
                if (arData.Length < 1)
                    continue;
                sum = 0;
                j = 0;
                switch (iIdx)
                {
                    case (RT_MedianFilterSize):
                        if (arData.Length > 0)
                            m_RTDataStrings[iIdx] = arData[0].MedianFilterSize.ToString();
                        break;
                    case (RT_CalibratedLevel):
                        for (i = 0; i < arData.Length; i++)
                        {
                            sum += arData[i].CalibratedLevel;
                            j++;
                        }
                        if (j > 0)
                            m_RTDataStrings[iIdx] = (sum / j).ToString("F3");
                        break;
                    case (RT_CalibratedVelocity):
                        for (i = 0; i < arData.Length; i++)
                        {
                            sum += arData[i].CalibratedVelocity;
                            j++;
                        }
                        if (j > 0)
                            m_RTDataStrings[iIdx] = (sum / j).ToString("F3");
                        break;
                    case (RT_ConductivityPct):
                        for (i = 0; i < arData.Length; i++)
                        {
                            sum += arData[i].ConductivityPct;
                            j++;
                        }
                        if (j > 0)
                            m_RTDataStrings[iIdx] = (sum / j).ToString("F2");
                        break;
                    case (RT_ConductivityVal):
                        for (i = 0; i < arData.Length; i++)
                        {
                            sum += arData[i].ConductivityValue;
                            j++;
                        }
                        if (j > 0)
                            m_RTDataStrings[iIdx] = (sum / j).ToString("F3");
                        break;
                    case (RT_Temperature):
                        for (i = 0; i < arData.Length; i++)
                        {
                            sum += arData[i].Temperature;
                            j++;
                        }
                        if (j > 0)
                            m_RTDataStrings[iIdx] = (sum / j).ToString("F1");
                        break;
                    case (RT_LevelADC32):
                        for (i = 0; i < arData.Length; i++)
                        {
                            sum += arData[i].LevelADC32;
                            j++;
                        }
                        // For example, an average of 10.8 truncates to 10 and is shown as
                        // "0000000A".
                        if (j > 0)
                            m_RTDataStrings[iIdx] = ((uint)(sum / j)).ToString("X8");
                        break;
                    case (RT_VelocityPlusADC):
                        for (i = 0; i < arData.Length; i++)
                        {
                            sum += arData[i].VelocityPlusADC;
                            j++;
                        }
                        if (j > 0)
                            m_RTDataStrings[iIdx] = ((uint)(sum / j)).ToString("X4");
                        break;
                    case (RT_VelocityMinusADC):
                        for (i = 0; i < arData.Length; i++)
                        {
                            sum += arData[i].VelocityMinusADC;
                            j++;
                        }
                        if (j > 0)
                            m_RTDataStrings[iIdx] = ((uint)(sum / j)).ToString("X4");
                        break;
                    case (RT_VelocitySumADC):
                        for (i = 0; i < arData.Length; i++)
                        {
                            sum += arData[i].VelocitySumADC;
                            j++;
                        }
                        if (j > 0)
                            m_RTDataStrings[iIdx] = ((int)(sum / j)).ToString("D");
                        break;
                    case (RT_TemperatureADC):
                        for (i = 0; i < arData.Length; i++)
                        {
                            sum += arData[i].TemperatureADC;
                            j++;
                        }
                        if (j > 0)
                            m_RTDataStrings[iIdx] = ((uint)(sum / j)).ToString("X4");
                        break;
                    case (RT_MagnetCheckADC):
                        for (i = 0; i < arData.Length; i++)
                        {
                            sum += arData[i].MagnetCheckADC;
                            j++;
                        }
                        if (j > 0)
                            m_RTDataStrings[iIdx] = ((uint)(sum / j)).ToString("X4");
                        break;
                    case (RT_LevelCheckADC):
                        for (i = 0; i < arData.Length; i++)
                        {
                            sum += arData[i].LevelCheckADC;
                            j++;
                        }
                        if (j > 0)
                            m_RTDataStrings[iIdx] = ((uint)(sum / j)).ToString("X4");
                        break;
                    case (RT_LevelADC24):
                        for (i = 0; i < arData.Length; i++)
                        {
                            sum += arData[i].LevelADC24;
                            j++;
                        }
                        if (j > 0)
                            m_RTDataStrings[iIdx] = ((uint)(sum / j)).ToString("X8");
                        break;
                    case (RT_LevelVolts):
                        for (i = 0; i < arData.Length; i++)
                        {
                            sum += arData[i].LevelVoltage;
                            j++;
                        }
                        if (j > 0)
                            m_RTDataStrings[iIdx] = (sum / j).ToString("F6");
                        break;
                    case (RT_LineFrequency):
                        if (arData.Length > 0)
                        {
                            switch (arData[0].LineFrequency)
                            {
                                case (eLineFrequency.Line50Hz):
                                    m_RTDataStrings[RT_LineFrequency] = "50Hz";
                                    break;
                                case (eLineFrequency.Line60Hz):
                                    m_RTDataStrings[RT_LineFrequency] = "60Hz";
                                    break;
                            }
                        }
                        break;
                    case (RT_StatusField):
                        if (arData.Length > 0)
                            m_RTDataStrings[iIdx] = arData[0].StatusField.ToString();
                        break;
                }
            }
        }

        /// <summary>
        /// Base is the first valid reading's index for this run. Last is the most recent index
        /// already written to the sensor log, so a repeated reading is not logged twice.
        /// </summary>
        private uint m_BaseMeasurementIndex;
        private uint m_LastMeasurementIndex;

        /// <summary>
        /// Runs on the UI thread for each reading. Order matters because every step shares
        /// m_RTDataStrings: sensor logging, raw formatting and raw logging, the raw list row,
        /// filtering, filtered logging, then the averaged row.
        /// </summary>
        private void RealTimeDataHandler(FH950RealTimeData data)
        {
            if (data.SensorDataValid)
            {
                if (m_FirstReading)
                {
                    m_BaseMeasurementIndex = data.MeasurementIndex;
                    m_FirstReading = false;
                }
                // The device's index changes only for a new measurement, so polling faster than it
                // updates does not duplicate sensor log rows.
                if (data.MeasurementIndex != m_LastMeasurementIndex)
                {
                    // The 2000 ms limit matches the lblSensorMsg warning.
                    if (cbxLogToFile.Checked &&
                        (m_Thread.QueryInterval < 2000) &&
                        (cbLoggingOption.SelectedIndex == (byte)eLoggingOptions.Sensor))
                        m_SensorLogFile.LogRow(GetSensorLogFileRowData(data));
                    m_LastMeasurementIndex = data.MeasurementIndex;
                }
            }
            // Command counters are shown for every reading, valid or not.
            lblTotal.Text = data.TotalCommandCount.ToString();
            lblFailed.Text = data.FailedCommandCount.ToString();
            m_RTDataStrings[RT_PCTime] = data.PCTime.ToString("MM/dd/yy HH:mm:ss:fff");
            //Unfiltered
            if (data.SensorDataValid)
            {
                m_RTDataStrings[RT_MedianFilterSize] = data.MedianFilterSize.ToString();
                m_RTDataStrings[RT_CalibratedLevel] = data.CalibratedLevel.ToString("F3");
                m_RTDataStrings[RT_CalibratedVelocity] = data.CalibratedVelocity.ToString("F3");
                m_RTDataStrings[RT_ConductivityPct] = data.ConductivityPct.ToString("F2");
                m_RTDataStrings[RT_ConductivityVal] = data.ConductivityValue.ToString("F3");
                m_RTDataStrings[RT_Temperature] = data.Temperature.ToString("F1");
                m_RTDataStrings[RT_LevelADC32] = data.LevelADC32.ToString("D");
                m_RTDataStrings[RT_VelocityPlusADC] = data.VelocityPlusADC.ToString("D");
                m_RTDataStrings[RT_VelocityMinusADC] = data.VelocityMinusADC.ToString("D");
                m_RTDataStrings[RT_VelocitySumADC] = data.VelocitySumADC.ToString("D");
                m_RTDataStrings[RT_TemperatureADC] = data.TemperatureADC.ToString("D");
                m_RTDataStrings[RT_MagnetCheckADC] = data.MagnetCheckADC.ToString("D");
                m_RTDataStrings[RT_LevelCheckADC] = data.LevelCheckADC.ToString("D");
                m_RTDataStrings[RT_LevelVolts] = data.LevelVoltage.ToString("F6");
                m_RTDataStrings[RT_LevelADC24] = data.LevelADC24.ToString("D");
                switch (data.LineFrequency)
                {
                    case (eLineFrequency.Line50Hz):
                        m_RTDataStrings[RT_LineFrequency] = "50Hz";
                        break;
                    case (eLineFrequency.Line60Hz):
                        m_RTDataStrings[RT_LineFrequency] = "60Hz";
                        break;
                    default:
                        m_RTDataStrings[RT_LineFrequency] = "";
                        break;
                }
                m_RTDataStrings[RT_StatusField] = data.StatusField.ToString();
            }
            else
            {
                // Invalid readings blank every entry from index 1 on, so the row still appears
                // with only its time and counters.
                for (int i = 1; i < RT_DataCount; i++)
                    m_RTDataStrings[i] = string.Empty;
            }
            if (cbxLogToFile.Checked &&
                cbLoggingOption.SelectedIndex == (byte)eLoggingOptions.Raw)
                m_LogFile.LogRow(GetLogFileRowData());
            lvData.BeginUpdate();
            int idx;
            int count = lvData.Items.Count;
            // Removes from the highest index down, so the indexes still to be removed stay valid
            // while the list shrinks.
            if (count > MaxDataRowCount)
            {
                for (idx = RowRemoveCount - 1; idx >= 0; idx--)
                    lvData.Items.RemoveAt(idx);
            }
            // The first column is the time, followed by one subitem per RT_ index from
            // RT_CalibratedLevel to the end.
            ListViewItem item = new ListViewItem(m_RTDataStrings[RT_PCTime]);
            for (idx = RT_CalibratedLevel; idx < RT_DataCount; idx++)
                item.SubItems.Add(m_RTDataStrings[idx]);
            lvData.Items.Add(item);
            lvData.EndUpdate();
            if (cbxAutoScroll.Checked)
                lvData.EnsureVisible(lvData.Items.Count - 1);
            //Filtered
            switch (FilterMode)
            {
                // Collects readings until the block is full, averages the block and starts a new
                // one. Until the block is full it returns early, so the averaged row and the
                // filtered log stay unchanged.
                case (eFilterMode.FixedPointAverage):
                    m_AvgQueue.Enqueue(data);
                    lblFixedPointProg.Text = m_AvgQueue.Count.ToString();
                    // Set before the block is cleared, so a finished block leaves the bar full
                    // until the next reading arrives.
                    pbFixedPointProg.Value = m_AvgQueue.Count;
                    if (m_AvgQueue.Count >= AverageCount)
                    {
                        FH950RealTimeData[] values = m_AvgQueue.ToArray();
                        GetAvgDataStrings(values);
                        m_AvgQueue.Clear();
                    }
                    else
                        return;
                    break;
                case (eFilterMode.RC):
                    GetRCDataStrings(data);
                    break;
                default:
                    // Keeps a sliding window of at most AverageCount readings. With a window of 5,
                    // after reading 7 the queue holds readings 3 to 7. While it fills, fewer
                    // readings are averaged.
                    while (m_AvgQueue.Count >= AverageCount)
                        m_AvgQueue.Dequeue();
                    m_AvgQueue.Enqueue(data);
                    FH950RealTimeData[] avgValues = m_AvgQueue.ToArray();
                    GetAvgDataStrings(avgValues);
                    break;
            }
            // Both filter paths clear the time entry, so it is restored before logging and
            // display.
            m_RTDataStrings[RT_PCTime] = data.PCTime.ToString("MM/dd/yy HH:mm:ss:fff");
            if (cbxLogToFile.Checked &&
                cbLoggingOption.SelectedIndex == (byte)eLoggingOptions.Filtered)
                m_LogFile.LogRow(GetLogFileRowData());
            lvDataAvg.BeginUpdate();
            // Rewrites the single averaged row in place, with one subitem for each RT_ index from
            // RT_CalibratedLevel on.
            m_AvgListItem.Text = m_RTDataStrings[RT_PCTime];
            short iSubItm = 1;
            for (idx = RT_CalibratedLevel; idx < RT_DataCount;idx++)
                m_AvgListItem.SubItems[iSubItm++].Text = m_RTDataStrings[idx];
            lvDataAvg.EndUpdate();
        }

        /// <summary>
        /// Opens the log folder with the shell only if it exists. The folder is not created here.
        /// </summary>
        private void lblLogFolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (Directory.Exists(m_LogPath))
                Process.Start(m_LogPath);
        }

        /// <summary>
        /// The single row of lvDataAvg. It is created in the constructor and cleared by
        /// StartProcessQueueThread.
        /// </summary>
        private ListViewItem m_AvgListItem;
        /// <summary>
        /// Readings waiting to be averaged, in arrival order. Used only on the UI thread.
        /// </summary>
        private Queue<FH950RealTimeData> m_AvgQueue;
        private string m_LogPath;
        private LogFile m_LogFile;
        private string m_SensorLogPath;
        private LogFile m_SensorLogFile;

        private void lblSensorLogs_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (Directory.Exists(m_SensorLogPath))
                Process.Start(m_SensorLogPath);
        }

        /// <summary>
        /// Set again for every run by StartProcessQueueThread, and cleared by the first valid
        /// reading.
        /// </summary>
        private bool m_FirstReading = true;

        private void label3_Click(object sender, EventArgs e)
        {

        }

    }
}
