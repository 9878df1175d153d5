/*
 * Reads the sensor's event log over Modbus into a list view, erases the log on the sensor, and
 * saves the listed rows as tab- or comma-separated text. Read and erase run on a thread-pool
 * thread through delegate BeginInvoke. Each completion callback calls EndInvoke, then uses
 * BeginInvoke to hand the result to the UI thread, where the owner's and this control's buttons
 * are enabled again. Every Modbus call holds the owner's ModbusCommLock, which the Load handler
 * also takes to subscribe to transfer progress. The owner is read from ParentForm at Load, so the
 * control must sit in a frmMain and be loaded before any button is used.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.IO;
using Modbus;
using Modbus.Garlavia;
using Modbus.Garlavia.FH950.Sensor;
using Modbus.Garlavia.NBL;
using Modbus.Garlavia.NBL.EventLog;

namespace FH950_Sensor.EventLog
{
    public partial class EventLogUC : UserControl, IFH950UserControl
    {
        /// <summary>
        /// Delegates that run EraseEvents and ReadEventLog through BeginInvoke, and that carry
        /// their results and progress back to the UI thread.
        /// </summary>
        private delegate bool EraseEventLogMethod();
        private delegate void EraseEventsResultCallback(bool successful);
        private delegate StateObj ReadStreamMethod();
        private delegate void ResultCallback(StateObj result);
        private delegate void UpdateXferProgressCallback(object sender, FileTransferState XferState, UInt64 curBytes, UInt64 maxBytes);

        /// <summary>
        /// Carries a read's outcome from the worker thread to XferResult: the Modbus error code and
        /// the MemoryStream that ReadFile filled, which is present even when the code is an error.
        /// </summary>
        private struct StateObj
        {
            public ModbusErrors.ModbusErrorCodes errCode;
            public Stream stream;
        };

        private const Boolean DebuggingEnabled = false;

        private frmMain m_Owner;

        public Encoding TextEncoding { get; set; }

        #region Constructors

        public EventLogUC()
        {
            InitializeComponent();

            // Used by WriteLine when saving; GetBytes adds no byte order mark, so the file begins
            // directly with the header row.
            TextEncoding = new UTF8Encoding();
        }

        #endregion

        #region Events

        private void EventLogUC_Load(object sender, EventArgs e)
        {
            // The cast yields null when the parent form is not a frmMain, and the lock below then
            // throws.
            m_Owner = this.ParentForm as frmMain;

            lock (m_Owner.ModbusCommLock)
            {
                // Progress may be raised off the UI thread, which is why OnXferProgress re-posts
                // itself with BeginInvoke.
                m_Owner.ModbusComm.FH950SensorModbusMaster.OnXferProgressEvent += OnXferProgress;
            }
        }

        #endregion

        #region Public Methods

        public void Startup()
        {
        }

        public void Shutdown()
        {
        }

        public void Activate()
        {
        }

        public void Deactivate()
        {
        }

        #endregion

        #region Private Methods

        private void btnRead_Click(object sender, EventArgs e)
        {
            // Offers the Connect dialog once; if the user cancels or the port does not open, the
            // second check ends the click.
            if (!m_Owner.SensorConnected)
                m_Owner.ConnectSensor();

            if (!m_Owner.SensorConnected)
            {
                MessageBox.Show("Must be connected first", "Event Log");
                return;
            }

            m_Owner.SetFooterText("Starting file transfer...");
            // Stays disabled until XferResult re-enables it; frmMain's EnableControls(false) also
            // cancels tab switches while the read runs.
            m_Owner.EnableControls(false);
            EnableControls(false);

            ReadStreamMethod caller = new ReadStreamMethod(ReadEventLog);
            // The delegate itself is the AsyncState, so OnXferComplete can call EndInvoke on it.
            caller.BeginInvoke(new AsyncCallback(OnXferComplete), caller);
        }

        /// <summary>
        /// Runs on the thread-pool thread; EndInvoke rethrows any exception that EraseEvents
        /// raised.
        /// </summary>
        private void EraseEventsComplete(IAsyncResult ar)
        {
            // Retrieve delegate.
            EraseEventLogMethod caller = (EraseEventLogMethod)ar.AsyncState;

            // Call EndInvoke to get return value.
            bool successful = caller.EndInvoke(ar);

            if (InvokeRequired)
            {
                BeginInvoke(new EraseEventsResultCallback(EraseEventsResult), successful);
                return;
            }

            EraseEventsResult(successful);
        }

        private void EraseEventsResult(bool successful)
        {
            if (successful)
                MessageBox.Show("Erase event log successful", "Event Log");
            else
                MessageBox.Show("Erase event log failed", "Event Log");

            m_Owner.SetFooterText(string.Empty);
            m_Owner.EnableControls(true);
            EnableControls(true);
            UseWaitCursor = false;
        }

        /// <summary>
        /// Starts the erase, then polls its status once a second while the sensor reports in
        /// progress, until about 30 seconds of Environment.TickCount have passed. A failed poll is
        /// counted as still in progress, so polling goes on until the deadline. Returns true only
        /// when the last result is Result_Successful. The lock is held the whole time, so other
        /// Modbus users wait until the erase ends.
        /// </summary>
        private bool EraseEvents()
        {
            Boolean ret = false;
            UInt16 result;
            ModbusErrors.ModbusErrorCodes errCode;
            Int32 tickEnd;

            lock (m_Owner.ModbusCommLock)
            {
                errCode = m_Owner.ModbusComm.FH950SensorModbusMaster.RunProgramSequence(m_Owner.ModbusAddress, NBLProgramSequenceCodes.EraseEventLog.Code, NBLProgramSequenceCodes.EraseEventLog.Param_Start, 5000, out result, false);
                if (errCode == ModbusErrors.ModbusErrorCodes.NoError)
                {
                    // Example: with TickCount at 1,000,000 the deadline is 1,030,000, so polling
                    // stops at the first check after that tick.
                    tickEnd = Environment.TickCount + 30000;
                    while ((tickEnd > Environment.TickCount) && (result == NBLProgramSequenceCodes.EraseEventLog.Result_InProgress))
                    {
                        Thread.Sleep(1000);
                        errCode = m_Owner.ModbusComm.FH950SensorModbusMaster.RunProgramSequence(m_Owner.ModbusAddress, NBLProgramSequenceCodes.EraseEventLog.Code, NBLProgramSequenceCodes.EraseEventLog.Param_GetStatus, 5000, out result, false);
                        if (errCode != ModbusErrors.ModbusErrorCodes.NoError)
                            result = NBLProgramSequenceCodes.EraseEventLog.Result_InProgress;
                    }
                }

                if (result == NBLProgramSequenceCodes.EraseEventLog.Result_Successful)
                    ret = true;
            }

            return ret;
        }

        private void btnErase_Click(object sender, EventArgs e)
        {
            // Button2 (No) is the default, so pressing Enter cancels the erase.
            if (MessageBox.Show("All event data stored in the sensor will be erased.\r\n\r\nErase data?", "Erase Event Log", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;

            if (!m_Owner.SensorConnected)
                m_Owner.ConnectSensor();

            if (!m_Owner.SensorConnected)
            {
                MessageBox.Show("Must be connected first", "Event Log");
                return;
            }

            UseWaitCursor = true;
            m_Owner.SetFooterText("Erasing event log...");
            m_Owner.EnableControls(false);
            EnableControls(false);

            EraseEventLogMethod caller = new EraseEventLogMethod(EraseEvents);
            caller.BeginInvoke(new AsyncCallback(EraseEventsComplete), caller);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Saves what the list shows, error rows included, not the parsed log.
            if (lvData.Items.Count < 1)
            {
                MessageBox.Show("No event log data to save", "Event Log");
                return;
            }

            if (dlgSave.ShowDialog() != DialogResult.OK)
                return;

            FileStream fStream = null;

            try
            {
                UseWaitCursor = true;
                fStream = new FileStream(dlgSave.FileName, FileMode.Create);
                StringBuilder sb = new StringBuilder();
                String delim;

                // FilterIndex is 1-based: the first filter gives tabs, any later one gives commas.
                if (dlgSave.FilterIndex > 1)
                    delim = ",";            //Case CSV
                else
                    delim = "\t";           //Case Tabbed Text

                // write column headers
                sb.Length = 0;
                // Header names are wrapped in double quotes; data cells below are written as they
                // are.
                Int16 colIndex = 0;
                foreach (ColumnHeader colH in lvData.Columns)
                {
                    if (colIndex > 0)
                        sb.Append(delim);
                    sb.AppendFormat("\"{0}\"", colH.Text);
                    colIndex++;
                }
                WriteLine(fStream, sb.ToString());

                // write file data
                foreach (ListViewItem lvItem in lvData.Items)
                {
                    sb.Length = 0;
                    sb.Append(lvItem.Text);
                    colIndex = 1;
                    // Starts at 1 because SubItems[0] holds the item's own Text, which is already
                    // appended; error rows have two cells, so their lines carry fewer fields.
                    for (; colIndex < lvItem.SubItems.Count; colIndex++)
                        sb.AppendFormat("{0}{1}", delim, lvItem.SubItems[colIndex].Text);

                    WriteLine(fStream, sb.ToString());
                }
            }
            finally
            {
                // Runs even if writing throws, so the file is closed and the cursor reset before
                // the exception leaves the handler.
                if (fStream != null)
                    fStream.Close();

                UseWaitCursor = false;
            }
        }

        private void WriteLine(Stream stream, String txt)
        {
            // Every line, header included, ends with CR LF.
            Byte[] buf = TextEncoding.GetBytes(string.Format("{0}\r\n", txt));
            stream.Write(buf, 0, buf.Length);
        }

        private void EnableControls(Boolean bEnabled)
        {
            btnRead.Enabled = bEnabled;
            btnErase.Enabled = bEnabled;
            btnSave.Enabled = bEnabled;
        }

        /// <summary>
        /// Runs on the worker thread; ReadFile fills recvStream by ref under ModbusCommLock, so
        /// other Modbus users wait for the whole transfer.
        /// </summary>
        private StateObj ReadEventLog()
        {
            StateObj res = new StateObj();
            Stream recvStream = new MemoryStream();

            lock (m_Owner.ModbusCommLock)
            {
                res.errCode = m_Owner.ModbusComm.FH950SensorModbusMaster.ReadFile(m_Owner.ModbusAddress, FileID.EventLog, false, ref recvStream);
            }

            res.stream = recvStream;

            return res;
        }

        /// <summary>
        /// Only InProgress changes the footer; other states are ignored. Example: 512 of 2048 bytes
        /// gives 0.25, shown as "Reading event log: 25%".
        /// </summary>
        private void OnXferProgress(Object sender, FileTransferState XferState, UInt64 curBytes, UInt64 maxBytes)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new UpdateXferProgressCallback(OnXferProgress), sender, XferState, curBytes, maxBytes);
                return;
            }

            switch (XferState)
            {
                case FileTransferState.InProgress:
                    Single pct = (Single)curBytes / (Single)maxBytes;
                    m_Owner.SetFooterText(string.Format("Reading event log: {0:0%}", pct));
                    break;
            }

        }

        /// <summary>
        /// Runs on the thread-pool thread once ReadEventLog returns; EndInvoke rethrows anything it
        /// raised.
        /// </summary>
        private void OnXferComplete(IAsyncResult ar)
        {
            // Retrieve delegate.
            ReadStreamMethod caller = (ReadStreamMethod)ar.AsyncState;

            // Call EndInvoke to get return value.
            StateObj result = caller.EndInvoke(ar);

            if (InvokeRequired)
            {
                BeginInvoke(new ResultCallback(XferResult), result);
                return;
            }

            XferResult(result);
        }

        private void XferResult(StateObj result)
        {
            try
            {
                UseWaitCursor = true;
                if (result.errCode != ModbusErrors.ModbusErrorCodes.NoError)
                {
                    // Passing null clears the list and its columns, so a failed read leaves no
                    // stale rows behind.
                    EventLogToInterface(null);
                    MessageBox.Show(string.Format("Read event log failed.\r\n{0}", ModbusErrors.CodeToString(result.errCode)), "Event Log");
                }
                else
                {
                    TEventLog evtLog = new TEventLog();
                    // Rewound so that parsing starts at the first byte, wherever ReadFile left the
                    // position.
                    result.stream.Seek(0, SeekOrigin.Begin);
                    eEventLogError evtLogErr = evtLog.LoadFromStream(result.stream, result.stream.Length);
                    // Rows parsed before any error are shown even when LoadFromStream reports one,
                    // and the error is then reported on top.
                    EventLogToInterface(evtLog);

                    if (evtLogErr != eEventLogError.None)
                        MessageBox.Show(string.Format("Parsing event log returned error: {0}", evtLogErr), "Event Log");
                }
            }
            finally
            {
                // Undoes the disabling done by btnRead_Click, even when parsing or display throws.
                m_Owner.SetFooterText(string.Empty);
                m_Owner.EnableControls(true);
                EnableControls(true);
                UseWaitCursor = false;
            }
        }

        /// <summary>
        /// Rebuilds the columns and rows on every call. The finally block pairs EndUpdate with
        /// BeginUpdate, including on the early return for null.
        /// </summary>
        private void EventLogToInterface(TEventLog eventLog)
        {
            try
            {
                lvData.BeginUpdate();
                lvData.Items.Clear();
                lvData.Columns.Clear();

                if (eventLog == null)
                    return;

                lvData.Columns.Add("EvtTime");
                lvData.Columns[0].Width = 130;
                lvData.Columns.Add("EvtType");
                lvData.Columns[1].Width = 60;
                lvData.Columns[1].TextAlign = HorizontalAlignment.Right;
                lvData.Columns.Add("EvtTypeText");
                lvData.Columns[2].Width = 140;
                lvData.Columns.Add("EvtData1");
                lvData.Columns[3].Width = 140;
                lvData.Columns.Add("EvtData2");
                lvData.Columns[4].Width = 140;

                int index = 0;
                EventLogRec evtLogRec;

                // GetRecord returns null past the last record. Because index is incremented in the
                // condition, it is one ahead inside the loop: record 0 sees index 1 and gets
                // LightGray, record 1 sees 2 and gets White, and so on.
                while ((evtLogRec = eventLog.GetRecord(index++)) != null)
                {
                    ListViewItem lvItem = new ListViewItem(evtLogRec.Time.ToString());
                    lvItem.SubItems.Add(evtLogRec.RecType.ToString());

                    lvItem.SubItems.Add(evtLogRec.RecTypeStr);
                    lvItem.SubItems.Add(evtLogRec.Data1);
                    lvItem.SubItems.Add(evtLogRec.Data2);

                    if (index % 2 == 1)
                        lvItem.BackColor = Color.LightGray;
                    else
                        lvItem.BackColor = Color.White;

                    lvItem.UseItemStyleForSubItems = true;
                    lvData.Items.Add(lvItem);
                }

                index = 0;
                long errOffset;
                // Each offset that GetErrorOffset reports, until it returns -1, adds a red row
                // with the offset in the second column.
                while ((errOffset = eventLog.GetErrorOffset(index++)) != -1)
                {
                    ListViewItem lvItem = new ListViewItem("Record Error at Offset:");
                    lvItem.ForeColor = Color.Red;
                    lvItem.SubItems.Add(errOffset.ToString());
                    lvData.Items.Add(lvItem);
                }
            }
            finally
            {
                lvData.EndUpdate();
            }
        }

        #endregion
    }
}
