/*
 * Lets the user pick a serial port and a Modbus address, then on OK applies fixed serial settings
 * to the shared FH950SensorModbusSerial and opens the port. The port list is filled on load and by
 * the refresh button. Validation and opening happen in FormClosing, which cancels the close on any
 * failure so the dialog stays open for another try.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using Modbus.Garlavia.FH950.Sensor;

namespace FH950_Sensor.Dialogs
{
    public partial class ConnectDlg : Form
    {
        private FH950SensorModbusSerial _ModbusComm;

        #region Properties
        public Byte ModbusAddress { get; set; }

        public String PortName
        {
            get { return cbPorts.Text; }
        }
        #endregion

        #region Constructor
        public ConnectDlg(FH950SensorModbusSerial modbusComm)
        {
            InitializeComponent();
            _ModbusComm = modbusComm;
            // Binds the address box to ModbusAddress by property name, so that property must stay
            // public and keep this exact name.
            tbModbusAddr.DataBindings.Add("Text", this, "ModbusAddress");
        }

        private void RefreshPorts()
        {
            try
            {
                UseWaitCursor = true;
                // Any exception from listing ports is swallowed, which can leave the list empty;
                // the finally block still resets the wait cursor.
                cbPorts.Items.Clear();
                cbPorts.Items.AddRange(_ModbusComm.GetPortNameList());
                if (cbPorts.Items.Count > 0)
                    cbPorts.SelectedIndex = 0;
            }
            catch
            {
            }
            finally
            {
                UseWaitCursor = false;
            }
        }
        #endregion

        #region Events

        private void ConnectDlg_Load(object sender, EventArgs e)
        {
            RefreshPorts();
        }

        private void btnRefreshPorts_Click(object sender, EventArgs e)
        {
            RefreshPorts();
        }

        private void ConnectDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                try
                {
                    // Convert.ToByte throws on non-numeric or over-255 text, and the catch treats
                    // that like the explicit 247 limit, so "300" and "248" show the same message.
                    Byte addr = Convert.ToByte(tbModbusAddr.Text.Trim());
                    if (addr > 247)
                        throw new Exception("Modbus Address out of range");
                    ModbusAddress = addr;
                }
                catch
                {
                    MessageBox.Show("Invalid Modbus Address.\r\nRange: 0 - 247");
                    e.Cancel = true;
                    return;
                }

                try
                {
                    // Fixed link of 19200 baud, 8 data bits, even parity and one stop bit.
                    // ModbusAddress is already stored even if opening fails here.
                    _ModbusComm.SerialPortName = cbPorts.Text;
                    _ModbusComm.SerialBaudRate = 19200;
                    _ModbusComm.SerialDataBits = 8;
                    _ModbusComm.SerialParity = IODevice.IOSerial.eParity.Even;
                    _ModbusComm.SerialStopBits = IODevice.IOSerial.eStopBits.One;
                    if (!_ModbusComm.SerialOpen())
                        throw new Exception();
                }
                catch
                {
                    MessageBox.Show("Could not open selected port.", "Open Port Error");
                    e.Cancel = true;
                }
            }
        }

        #endregion

    }
}
