/*
 * Lists the firmware image files in a chosen folder, sorted with the highest version first, and
 * sends the selected one to the sensor over Modbus, then checks that the sensor reports the new
 * version. Start runs WriteFlashFile on a background thread through a delegate BeginInvoke.
 * OnXferComplete then hands the result to XferResult on the UI thread. On success, XferResult
 * starts CheckFirmVer on another background thread, and CheckFirmVerResult ends the run.
 * m_FileXferRunning and m_OldFileWatchValue carry state across these steps, and every ModbusComm
 * call that transfers or reads is made under the owner's ModbusCommLock.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Globalization;

using Modbus.Garlavia;

namespace FH950_Sensor.FirmwareUpdate
{
    public partial class FirmwareUC : UserControl, IFH950UserControl
    {
        #region +Nested Classes-----------------------------------------------------+

        /// <summary>
        /// IComparable filename class.
        /// </summary>
        private class FlashFile : IComparable
        {
            public string Filename {get; private set;}
            /// <summary>
            /// Parsed from the file name; -1 when the name yields no number.
            /// </summary>
            public float Version { get; private set; }

            public FlashFile(string sFilename)
            {
                Filename = sFilename;
                try
                {
                    // Invariant culture makes "1.23" parse the same on any locale. Example:
                    // "..._AC_V1_23.bin" gives "1.23", which becomes 1.23f.
                    Version = Convert.ToSingle(FlashVerFromFilename(sFilename), CultureInfo.InvariantCulture);
                }
                catch
                {
                    // Any parse failure, including the "?" returned when the name has no "_V",
                    // lands here. The file is then shown as "?" and sorts after every file with a
                    // non-negative version.
                    Version = -1;
                }
            }

            /// <summary>
            /// The combo box shows items through ToString, so 1.5 appears as "1.50".
            /// </summary>
            public override string ToString()
            {
                if (Version < 0)
                    return "?";
                else
                    return Version.ToString("F2");
            }

            /// <summary>
            /// Takes the text after the first "_V", cuts it at the first '.', and turns underscores
            /// into dots. Example: "X_V2_05.bin" gives "2_05", which becomes "2.05".
            /// </summary>
            private string FlashVerFromFilename(string sFilename)
            {
                string sRetVal = "?";
                string sName = Path.GetFileName(sFilename);

                int index = sName.IndexOf("_V");
                if (index >= 0)     // found, so remove the leading chars
                {
                    sName = sName.Substring(index + 2);
                    // Cuts only when the '.' is past position 0; text such as ".bin" is left whole
                    // and later fails to parse.
                    if ((index = sName.IndexOf('.')) > 0)
                        sName = sName.Remove(index);

                    sRetVal = sName.Replace('_', '.');
                }

                return sRetVal;
            }

            #region IComparable Members

            /// <summary>
            /// Sorts in descending order: 2.0 against 1.5 returns -1, so 2.0 comes first. Equal
            /// versions, or an object that is not a FlashFile, give 0.
            /// </summary>
            public int CompareTo(object obj)
            {
                // comparison for sorting in descending order
                if (obj is FlashFile)
                {
                    if ((this.Version) > ((obj as FlashFile).Version))
                        return -1;
                    else if ((this.Version) < ((obj as FlashFile).Version))
                        return 1;                    
                }
                return 0;
            }

            #endregion
        }
        #endregion

        #region delegates
        /// <summary>
        /// These delegates serve both delegate BeginInvoke on the thread pool and
        /// Control.BeginInvoke back onto the UI thread.
        /// </summary>
        private delegate Modbus.ModbusErrors.ModbusErrorCodes CheckFirmVerMethod(float flashedVersion);
        private delegate void ResultCallback(Modbus.ModbusErrors.ModbusErrorCodes errCode);
        private delegate Modbus.ModbusErrors.ModbusErrorCodes WriteFlashFileMethod(
            string fileName);
        private delegate void UpdateXferProgressCallback(object sender, FileTransferState XferState, UInt64 curBytes, UInt64 maxBytes);
        #endregion

        private const bool DebuggingEnabled = false;

        /// <summary>
        /// The same pattern drives both the watcher and Directory.GetFiles, so the list and the
        /// change events cover the same files.
        /// </summary>
        private const string FileFilter = "PVM_SENSOR_0_132_P??_AC_*.bin";

        /// <summary>
        /// Set in Load from ParentForm; later code dereferences it directly, so the control must be
        /// hosted on a frmMain.
        /// </summary>
        private frmMain m_Owner;

        private string m_CurrentFolder = String.Empty;

        /// <summary>
        /// Its Version is the value the sensor must report after reboot.
        /// </summary>
        private FlashFile m_SelectedFile;

        /// <summary>
        /// True from Start until XferResult's failure path or CheckFirmVerResult clears it; a
        /// second Start click does nothing while it is set.
        /// </summary>
        private bool m_FileXferRunning;

        /// <summary>
        /// Watcher state saved by Start and restored by whichever result handler finishes the run.
        /// </summary>
        private bool m_OldFileWatchValue;

        #region +Startup Methods---------------------------------------------------+

        public FirmwareUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears the placeholder texts set by the designer and keeps Start disabled until a file
        /// is selected.
        /// </summary>
        private void FirmwareUC_Load(object sender, EventArgs e)
        {
            // initialize GUI components
            lblBrowseFolder.Text = String.Empty;
            lblFileName.Text = String.Empty;
            lblFailed.Text = String.Empty;
            lblTotal.Text = String.Empty;
            lblProgressPct.Text = String.Empty;
            progressBar1.Visible = false;
            btnStart.Enabled = false;

            m_Owner = this.ParentForm as frmMain;

            // Progress events are raised during WriteFile, which runs under this lock; subscribing
            // under it avoids touching the master while another thread uses it.
            lock (m_Owner.ModbusCommLock)
            {
                m_Owner.ModbusComm.FH950SensorModbusMaster.OnXferProgressEvent +=
                    OnXferProgress;
            }

            // This replaces the designer's NotifyFilter. Only Changed and Deleted get handlers
            // here; Created and Renamed have none.
            fileSystemWatcher1.Filter = FileFilter;
            fileSystemWatcher1.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess;
            fileSystemWatcher1.Changed += new FileSystemEventHandler(fileChanged);
            fileSystemWatcher1.Deleted += new FileSystemEventHandler(fileChanged);

            // if filefolder setting is valid, use it
            // otherwise, look for "Firmware" subdirectory of execution dir
            string sDir;
            // The setting defaults to empty, so a first run uses the Firmware folder next to the
            // executable.
            if (!String.IsNullOrEmpty(FH950_Sensor.Properties.Settings.Default.FirmwareDirectory))
                sDir = FH950_Sensor.Properties.Settings.Default.FirmwareDirectory;
            else
                sDir = Path.GetDirectoryName(Application.ExecutablePath) + @"\Firmware";

            // If the folder is missing, the list stays empty and Start stays disabled.
            if (Directory.Exists(sDir))
            {
                m_CurrentFolder = sDir;
                lblBrowseFolder.Text = m_CurrentFolder;
                fileSystemWatcher1.Path = m_CurrentFolder;
                fileSystemWatcher1.EnableRaisingEvents = true;

                RescanFileList();
            }
        }

        /// <summary>
        /// The IFH950UserControl lifecycle members do no work; all setup happens in Load.
        /// </summary>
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

        #endregion  // StartUp Methods

        #region +UI Action and Helpers----------------------------------------------+

        // enable/disable user inputs
        private void EnableControls(bool bEnabled)
        {
            btnStart.Enabled = bEnabled;
            btnBrowse.Enabled = bEnabled;
            cbFiles.Enabled = bEnabled;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // The watcher is turned off while its Path is changed and turned back on afterwards,
            // so it only watches the new folder.
            if (dlgBrowse.ShowDialog(this) == DialogResult.OK)
            {
                fileSystemWatcher1.EnableRaisingEvents = false;
                m_CurrentFolder = dlgBrowse.SelectedPath;
                lblBrowseFolder.Text = m_CurrentFolder;
                fileSystemWatcher1.Path = m_CurrentFolder;
                fileSystemWatcher1.EnableRaisingEvents = true;

                // Assigned only; this method does not call Save.
                FH950_Sensor.Properties.Settings.Default.FirmwareDirectory = m_CurrentFolder;

                RescanFileList();
            }
        }

        #endregion  // UI Action and Helpers

        #region +Data Source methods (folder browse)--------------------------------+

        /// <summary>
        /// Runs on the UI thread because the designer sets SynchronizingObject to this control.
        /// </summary>
        private void fileChanged(object sender, FileSystemEventArgs e)
        {
            RescanFileList();
        }

        /// <summary>
        /// The finally block always syncs m_SelectedFile with the combo box, so an empty list, a
        /// missing folder or an error leaves Start disabled.
        /// </summary>
        private void RescanFileList()
        {
            try
            {
                UseWaitCursor = true;

                cbFiles.Items.Clear();

                // This return still runs the finally block, which clears the file label.
                if (!Directory.Exists(m_CurrentFolder))
                    return;

                string[] sFilenames = Directory.GetFiles(m_CurrentFolder, FileFilter, SearchOption.TopDirectoryOnly);

                FlashFile[] flashFiles = new FlashFile[sFilenames.Length];
                for (int i = 0; i < flashFiles.Length; i++)
                    flashFiles[i] = new FlashFile(sFilenames[i]);

                // Array.Sort uses FlashFile.CompareTo; the relative order of files with equal
                // versions is not fixed.
                Array.Sort(flashFiles);

                cbFiles.Items.AddRange(flashFiles);
                // Setting SelectedIndex fires cbFiles_SelectedIndexChanged, and the finally block
                // then repeats the same selection.
                if (cbFiles.Items.Count > 0)
                    cbFiles.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                // A failed directory read is reported and leaves an empty list.
                MessageBox.Show(ex.Message);
                cbFiles.Items.Clear();
            }
            finally
            {
                FirmwareFileSelected(cbFiles.SelectedItem as FlashFile);
                UseWaitCursor = false;
            }
        }

        private void cbFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            FirmwareFileSelected(cbFiles.SelectedItem as FlashFile);
        }

        /// <summary>
        /// Null clears the label and disables Start.
        /// </summary>
        private void FirmwareFileSelected(FlashFile flashFile)
        {
            m_SelectedFile = flashFile;
            if (m_SelectedFile != null)
                lblFileName.Text = Path.GetFileName(flashFile.Filename);
            else
                lblFileName.Text = String.Empty;

            btnStart.Enabled = m_SelectedFile != null;
        }
        #endregion  // Data Source methods (folder browse)

        #region +Firmware Flashing Handlers-----------------------------------------+


        // method to update the progress component
        private void OnXferProgress(object sender, FileTransferState XferState, UInt64 curBytes, UInt64 maxBytes)
        {
            // Events arrive on the transfer thread. BeginInvoke posts the update without blocking
            // that thread, which holds the Modbus lock.
            if (this.InvokeRequired)
            {
                BeginInvoke(new UpdateXferProgressCallback(OnXferProgress), sender, XferState, curBytes, maxBytes);
                return;
            }
            switch (XferState)
            {
                case FileTransferState.Writing:
                    // Example: curBytes 512 and maxBytes 2048 give 0.25. The "0%" format shows
                    // "25%", and the bar gets 25 on its default 0–100 range.
                    float progressPct = curBytes / (float)maxBytes;
                    lblProgressPct.Text = progressPct.ToString("0%");
                    progressBar1.Value = Convert.ToInt32(progressPct * 100f);
                    lblTotal.Text = m_Owner.ModbusComm.FH950SensorModbusMaster.TotalCommandCount.ToString();
                    lblFailed.Text = m_Owner.ModbusComm.FH950SensorModbusMaster.FailedCommandCount.ToString();
                    break;
                case FileTransferState.XferSuccess:
                case FileTransferState.XferFailure:
                    lblProgressPct.Text = String.Empty;
                    progressBar1.Visible = false;
                    break;
                // This state marks the start of a transfer, so the progress display and counters
                // are reset here.
                case FileTransferState.SendingEraseFlash:
                    m_Owner.SetFooterText("Transferring firmware image file");
                    lblProgressPct.Text = String.Empty;
                    progressBar1.Value = 0;
                    progressBar1.Visible = true;
                    lblTotal.Text = String.Empty;
                    lblFailed.Text = String.Empty;
                    break;

            }

        }

        // called upon completion of flashing
        private void OnXferComplete(IAsyncResult ar)
        {
            // The delegate was passed as the async state so EndInvoke can be called on the same
            // instance.
            WriteFlashFileMethod dlgt = (WriteFlashFileMethod)ar.AsyncState;
            Modbus.ModbusErrors.ModbusErrorCodes errCode;
            try
            {
                // a file that can't be read, or is shorter than its header, fails the update
                errCode = dlgt.EndInvoke(ar);
            }
            catch
            {
                // EndInvoke rethrows anything thrown by WriteFlashFile. Every such exception
                // becomes UnknownErrorCode, so the failure path still restores the UI.
                errCode = Modbus.ModbusErrors.ModbusErrorCodes.UnknownErrorCode;
            }
            // This callback runs on a thread-pool thread, so the result is posted to the UI
            // thread.
            if (this.InvokeRequired)
            {
                BeginInvoke(new ResultCallback(XferResult), errCode);
                return;
            }
            XferResult(errCode);
        }

        // called from delegate callback when flashing sent, shows result message
        private void XferResult(Modbus.ModbusErrors.ModbusErrorCodes errCode)
        {
            // On success, inputs stay disabled and m_FileXferRunning stays true until
            // CheckFirmVerResult runs.
            if (errCode == Modbus.ModbusErrors.ModbusErrorCodes.NoError)   // call was otherwise successful, 
            {
                // now wait for the sensor to reboot and check the firmware version has updated
                this.UseWaitCursor = true;
                CheckFirmVerMethod dlgt = new CheckFirmVerMethod(CheckFirmVer);
                // If the file's version could not be parsed it is -1, and the check cannot match.
                dlgt.BeginInvoke(m_SelectedFile.Version, new AsyncCallback(CheckFirmVerComplete), dlgt);
            }
            else
            {
                MessageBox.Show(String.Format("Firmware update failed.\r\n{0}",
                                Modbus.ModbusErrors.CodeToString(errCode)),
                                "Firmware Update");

                // The rescan picks up files that changed while the watcher was off.
                fileSystemWatcher1.EnableRaisingEvents = m_OldFileWatchValue;
                RescanFileList();

                m_FileXferRunning = false;
                m_Owner.SetFooterText(String.Empty);

                m_Owner.EnableControls(true);
                this.EnableControls(true);
            }
        }

        #endregion  // Firmware Flashing Handlers

        private void btnStart_Click(object sender, EventArgs e)
        {
            if (m_FileXferRunning)
                return;

            // Makes one connection attempt before giving up.
            if (!m_Owner.SensorConnected)
                m_Owner.ConnectSensor();
            if (!m_Owner.SensorConnected)
            {
                MessageBox.Show("Must be connected first", "Firmware Update");
                return;
            }

            // Start is enabled only when an item is selected, so SelectedItem is a FlashFile here.
            string sFlashFile = (cbFiles.SelectedItem as FlashFile).Filename;

            // start thread that will perform firmware update commands
            WriteFlashFileMethod dlgt = new WriteFlashFileMethod(WriteFlashFile);
            m_Owner.SetFooterText("Starting firmware update");

            // All of the running state is set before BeginInvoke, so the completion handlers find
            // it in place.
            m_OldFileWatchValue = fileSystemWatcher1.EnableRaisingEvents;
            fileSystemWatcher1.EnableRaisingEvents = false;
            m_Owner.EnableControls(false);
            this.EnableControls(false);
            m_FileXferRunning = true;

            dlgt.BeginInvoke(sFlashFile, new AsyncCallback(OnXferComplete), dlgt);
        }

        // this function runs in a secondary thread, loads the fullpath + filename from argument 1. 
        // skips the first 14 bytes, then sends to the sensor.
        private Modbus.ModbusErrors.ModbusErrorCodes WriteFlashFile(string fileName)
        {
            // Reads the whole file and sends everything after the first 14 bytes. Example: a
            // 1038-byte file sends 1024 bytes.
            Modbus.ModbusErrors.ModbusErrorCodes errCode = Modbus.ModbusErrors.ModbusErrorCodes.UnknownErrorCode;

            byte[] data;
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                data = new byte[fs.Length];
                fs.Read(data, 0, data.Length);
            }

            MemoryStream ms = new MemoryStream();
            ms.Write(data, 14, data.Length - 14);
            
            // The lock is held for the whole transfer, so other users of ModbusComm wait until it
            // ends.
            lock (m_Owner.ModbusCommLock)
            {
                errCode = m_Owner.ModbusComm.FH950SensorModbusMaster.WriteFile(
                        m_Owner.ModbusAddress, FileID.AppFlash, false, ms);
            }

            return errCode;
        }


        private void CheckFirmVerComplete(IAsyncResult ar)
        {
            // CheckFirmVer catches its own exceptions inside its try block, so this EndInvoke
            // receives an error code.
            CheckFirmVerMethod dlgt = (CheckFirmVerMethod)ar.AsyncState;
            Modbus.ModbusErrors.ModbusErrorCodes errCode = dlgt.EndInvoke(ar);
            if (this.InvokeRequired)
            {
                BeginInvoke(new ResultCallback(CheckFirmVerResult), errCode);
                return;
            }
            CheckFirmVerResult(errCode);
        }

        /// <summary>
        /// Ends the update for both outcomes, restoring the watcher, the file list and the inputs.
        /// </summary>
        private void CheckFirmVerResult(Modbus.ModbusErrors.ModbusErrorCodes errCode)
        {
            if (errCode == Modbus.ModbusErrors.ModbusErrorCodes.NoError)   // last call was successful, 
                MessageBox.Show("Firmware update successful.", "Firmware Update");
            else
                MessageBox.Show("Firmware update failed.", "Firmware Update");

            this.UseWaitCursor = false;
            fileSystemWatcher1.EnableRaisingEvents = m_OldFileWatchValue;
            RescanFileList();

            m_FileXferRunning = false;
            m_Owner.SetFooterText(String.Empty);

            m_Owner.EnableControls(true);
            this.EnableControls(true);
        }

        // waits 25 seconds for the sensor to reboot, then reads the firmware version
        // returns NoError if the version matches
        private Modbus.ModbusErrors.ModbusErrorCodes CheckFirmVer(float flashedVersion)
        {
            // Starts as a failure so an exception swallowed below still returns failure.
            Modbus.ModbusErrors.ModbusErrorCodes errCode = Modbus.ModbusErrors.ModbusErrorCodes.UnknownErrorCode;
            try
            {
                StringBuilder sbMessage = new StringBuilder("Waiting for sensor reboot");

                // rebooting......
                int start = Environment.TickCount;
                // The int subtraction gives the elapsed time even when TickCount wraps. The loop
                // runs about 25 times, adding one dot per second to the footer.
                while (Environment.TickCount - start < 25000)
                {
                    System.Threading.Thread.Sleep(1000);
                    sbMessage.Append(".");
                    
                    m_Owner.SetFooterText(sbMessage.ToString());
                }

                // get the firmvare version and verify version
                m_Owner.SetFooterText("Checking sensor firmware version");

                UInt16 holdingReg;

                lock (m_Owner.ModbusCommLock)
                {
                    errCode = m_Owner.ModbusComm.FH950SensorModbusMaster.ReadUInt16(m_Owner.ModbusAddress,
                        Registers.AppCodeVersion, out holdingReg);
                }

                if (errCode == Modbus.ModbusErrors.ModbusErrorCodes.NoError)
                {
                    // The register holds the version times 100, so 123 becomes 1.23. The 0.009
                    // tolerance absorbs float rounding but rejects a 0.01 step: a file version of
                    // 1.23 against a register value of 124 fails.
                    float fwv = holdingReg / 100.0f;
                    if (Math.Abs(flashedVersion - fwv) > .009)   // version doesn't match
                        errCode = Modbus.ModbusErrors.ModbusErrorCodes.UnknownErrorCode;
                }
            }
            catch { }
            finally
            {
                // The footer is cleared on every exit, including after an exception.
                m_Owner.SetFooterText(String.Empty);
            }
            return errCode;
        }
    }
}
