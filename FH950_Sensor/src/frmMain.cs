/*
 * The main window. It owns the sensor's serial link (ModbusComm) and the lock that every page
 * takes around its Modbus calls, keeps the Modbus address in the settings, and holds the five
 * pages in tabs: each page is started when the window loads, activated while it is shown and
 * deactivated when it is left, and shut down when the window closes. While a page works it turns
 * off page switching and connecting with EnableControls(false).
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FH950_Sensor.Dialogs;
using Modbus.Garlavia.FH950.Sensor;

namespace FH950_Sensor
{
    public partial class frmMain : Form
    {
        private readonly object m_ModbusCommLock = new object();

        private bool m_ControlsEnabled = true;

        /// <summary>
        /// True from the pages' Startup until the window closes; page switches before that
        /// activate nothing.
        /// </summary>
        private bool m_PagesStarted;

        public frmMain()
        {
            InitializeComponent();
            ModbusComm = new FH950SensorModbusSerial();
        }

        #region Properties

        /// <summary>
        /// The serial link to the sensor, with its Modbus master.
        /// </summary>
        public FH950SensorModbusSerial ModbusComm { get; private set; }

        /// <summary>
        /// Held around every use of ModbusComm, so polling threads and pages take turns.
        /// </summary>
        public object ModbusCommLock
        {
            get { return m_ModbusCommLock; }
        }

        /// <summary>
        /// The sensor's Modbus address, kept in the settings.
        /// </summary>
        public byte ModbusAddress
        {
            get { return Properties.Settings.Default.ModbusAddress; }
            set { Properties.Settings.Default.ModbusAddress = value; }
        }

        public bool SensorConnected
        {
            get { return ModbusComm.Connected; }
        }

        private IFH950UserControl[] Pages
        {
            get { return new IFH950UserControl[] { realTimeUC, systemInfoUC, programUC, firmwareUC, eventLogUC }; }
        }

        private IFH950UserControl SelectedPage
        {
            get { return tabMain.SelectedTab == null ? null : tabMain.SelectedTab.Controls[0] as IFH950UserControl; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Shows the Connect dialog, which opens the port; the address entered is kept.
        /// </summary>
        public void ConnectSensor()
        {
            using (ConnectDlg dlg = new ConnectDlg(ModbusComm))
            {
                dlg.ModbusAddress = ModbusAddress;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    ModbusAddress = dlg.ModbusAddress;
            }
        }

        /// <summary>
        /// Sets the footer text; callable from any thread.
        /// </summary>
        public void SetFooterText(string text)
        {
            if (IsDisposed || !IsHandleCreated)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(SetFooterText), text);
                return;
            }
            lblFooter.Text = text;
        }

        public void EnableControls(bool bEnabled)
        {
            m_ControlsEnabled = bEnabled;
            btnConnect.Enabled = bEnabled;
        }

        #endregion

        #region Events

        private void frmMain_Load(object sender, EventArgs e)
        {
            Size size;
            Point position;
            if (TryParse(Properties.Settings.Default.WindowSize, out size))
                Size = size;
            if (TryParse(Properties.Settings.Default.WindowPosition, out position))
            {
                StartPosition = FormStartPosition.Manual;
                Location = position;
            }

            // A page's own Load runs when it is first shown, so each is shown once here.
            foreach (TabPage page in tabMain.TabPages)
                tabMain.SelectedTab = page;
            tabMain.SelectedIndex = 0;

            foreach (IFH950UserControl page in Pages)
                page.Startup();
            m_PagesStarted = true;
            SelectedPage.Activate();
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            SelectedPage.Deactivate();
            m_PagesStarted = false;
            foreach (IFH950UserControl page in Pages)
                page.Shutdown();

            if (WindowState == FormWindowState.Normal)
            {
                Properties.Settings.Default.WindowSize = string.Format("{0},{1}", Size.Width, Size.Height);
                Properties.Settings.Default.WindowPosition = string.Format("{0},{1}", Location.X, Location.Y);
            }
            Properties.Settings.Default.Save();

            ModbusComm.SerialClose();
            ModbusComm.Dispose();
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            ConnectSensor();
        }

        private void tabMain_Selecting(object sender, TabControlCancelEventArgs e)
        {
            if (!m_ControlsEnabled)
                e.Cancel = true;
        }

        private void tabMain_Deselected(object sender, TabControlEventArgs e)
        {
            if (e.TabPage != null && m_PagesStarted)
                ((IFH950UserControl)e.TabPage.Controls[0]).Deactivate();
        }

        private void tabMain_Selected(object sender, TabControlEventArgs e)
        {
            if (e.TabPage != null && m_PagesStarted)
                ((IFH950UserControl)e.TabPage.Controls[0]).Activate();
        }

        #endregion

        #region Private Methods

        private static bool TryParse(string text, out Size size)
        {
            Point p;
            bool ok = TryParse(text, out p);
            size = new Size(p.X, p.Y);
            return ok && p.X > 0 && p.Y > 0;
        }

        private static bool TryParse(string text, out Point point)
        {
            point = Point.Empty;
            string[] parts = (text ?? string.Empty).Split(',');
            int x, y;
            if (parts.Length != 2 || !int.TryParse(parts[0], out x) || !int.TryParse(parts[1], out y))
                return false;
            point = new Point(x, y);
            return true;
        }

        #endregion
    }
}
