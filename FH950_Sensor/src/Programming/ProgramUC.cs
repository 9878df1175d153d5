/*
 * Reads and writes two sensor program settings, line frequency and median filter size, as a pair
 * of Modbus holding registers starting at 40027. Load fills the two combo boxes with wrapper
 * objects, Read turns the two register values into an FH950ProgramSettings and selects the
 * matching items, and Write builds the settings from the current selections and sends them. Both
 * button handlers disable the owner's and this control's buttons, try one connect, hold the
 * owner's ModbusCommLock during the transfer and restore the UI in a finally block.
 */
using System;
using System.Windows.Forms;


using Sensor = Modbus.Garlavia.FH950.Sensor;

namespace FH950_Sensor.Programming
{
    public partial class ProgramUC : UserControl, IFH950UserControl
    {
        private const Boolean DebuggingEnabled = false;

        /// <summary>
        /// Stays null until Load runs; the handlers use it for the connection, the shared lock, the
        /// footer text and enabling controls.
        /// </summary>
        frmMain m_Owner = null;

        public ProgramUC()
        {
            this.InitializeComponent();
        }

        private void ProgramUC_Load(object sender, EventArgs e)
        {
            // The as-cast gives null when the hosting form is not a frmMain.
            this.m_Owner = this.ParentForm as frmMain;

            this.cbLineFrequency.Items.Add(new FreqObj(Sensor.eLineFrequency.Line60Hz));
            this.cbLineFrequency.Items.Add(new FreqObj(Sensor.eLineFrequency.Line50Hz));

            // Size 0 is added first and shows as "0 (None)".
            this.cbMedianFilter.Items.Add(new MedianFilterSizeObj(0));

            // Adds the odd sizes 3, 5, 7, 9, 11, 13 and 15; at 17 the loop ends, so the box holds
            // eight entries with the 0.
            for (byte ix = 3; ix <= 15; ix += 2)
            {
                this.cbMedianFilter.Items.Add(new MedianFilterSizeObj(ix));
            }
        }

        /// <summary>
        /// Only the Read and Write buttons are toggled; the combo boxes stay enabled during a
        /// transfer.
        /// </summary>
        private void EnableControls(Boolean bEnabled)
        {
            this.btnRead.Enabled = bEnabled;
            this.btnWrite.Enabled = bEnabled;
        }

        /// <summary>
        /// These interface members do no work here; setup happens in the Load handler.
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

        /// <summary>
        /// Wraps the enum value so the combo box shows a short label from ToString while lookups
        /// still compare the enum itself.
        /// </summary>
        private class FreqObj
        {
            public FreqObj(Sensor.eLineFrequency id)
            {
                this.ID = id;
            }

            public Sensor.eLineFrequency ID { get; private set; }

            public override string ToString()
            {
                switch (this.ID)
                {
                    case Sensor.eLineFrequency.Line60Hz:
                        return "60Hz";

                    case Sensor.eLineFrequency.Line50Hz:
                        return "50Hz";

                    // Any other value falls back to the enum's own ToString, which gives the
                    // member name or, for an undefined value, its number.
                    default:
                        return this.ID.ToString();
                }
            }
        }

        /// <summary>
        /// Keeps the byte size for lookups and gives the combo box its display text.
        /// </summary>
        private class MedianFilterSizeObj
        {
            public MedianFilterSizeObj(Byte filterSize)
            {
                this.FilterSize = filterSize;
            }

            public Byte FilterSize { get; private set; }

            public override string ToString()
            {
                if (this.FilterSize == 0)
                {
                    return "0 (None)";
                }
                
                return this.FilterSize.ToString();
            }
        }

        /// <summary>
        /// Both selections are cleared first, so a value with no matching item leaves that box
        /// blank instead of showing the earlier choice; a median size of 4, for example, matches
        /// nothing.
        /// </summary>
        private void ProgramSettingsToInterface(FH950ProgramSettings pSettings)
        {
            this.cbLineFrequency.SelectedIndex = -1;
            this.cbMedianFilter.SelectedIndex = -1;

            foreach (FreqObj freqObj in this.cbLineFrequency.Items)
            {
                if (freqObj.ID == pSettings.LineFrequency)
                {
                    this.cbLineFrequency.SelectedItem = freqObj;
                    break;
                }
            }

            foreach (MedianFilterSizeObj obj in this.cbMedianFilter.Items)
            {
                if (obj.FilterSize == pSettings.MedianFilterSize)
                {
                    this.cbMedianFilter.SelectedItem = obj;
                    break;
                }
            }
        }

        /// <summary>
        /// A box with no selection leaves that property as the new FH950ProgramSettings object
        /// holds it.
        /// </summary>
        private FH950ProgramSettings ProgramSettingsFromInterface()
        {
            FH950ProgramSettings pSettings = new FH950ProgramSettings();

            FreqObj freqObj = this.cbLineFrequency.SelectedItem as FreqObj;
            if (freqObj != null)
            {
                pSettings.LineFrequency = freqObj.ID;
            }

            MedianFilterSizeObj obj = this.cbMedianFilter.SelectedItem as MedianFilterSizeObj;
            if (obj != null)
            {
                pSettings.MedianFilterSize = obj.FilterSize;
            }

            return pSettings;
        }

        private void btnRead_Click(object sender, EventArgs e)
        {
            try
            {
                this.UseWaitCursor = true;
                this.m_Owner.EnableControls(false);
                this.EnableControls(false);

                // Makes a single connect attempt; the second check reports failure if the sensor
                // is still not connected.
                if (this.m_Owner.SensorConnected == false)
                {
                    this.m_Owner.ConnectSensor();
                }

                if (this.m_Owner.SensorConnected == false)
                {
                    MessageBox.Show("Must be connected first.", "Read Sensor Program");
                    // Returning from inside the try still runs the finally block, which restores
                    // the cursor, footer and buttons.
                    return;
                }

                // Operation.
                ushort[] values = new ushort[2];
                this.m_Owner.SetFooterText("Reading sensor program");
                Modbus.ModbusErrors.ModbusErrorCodes responseCode = 0;
                FH950ProgramSettings pSettings;

                // The lock keeps this transfer from overlapping other uses of the owner's shared
                // ModbusComm that take the same lock.
                lock (this.m_Owner.ModbusCommLock)
                {
                    try
                    {
                        // Reads two registers from 40027: the first holds the line frequency and
                        // the second the median filter size.
                        responseCode = this.m_Owner.ModbusComm.FH950SensorModbusMaster.ReadHoldingRegisters(this.m_Owner.ModbusAddress, 40027, 2, ref values);
                    }
                    catch (Exception ex)
                    {
                        // The exception is handled inside the lock; the return releases it and
                        // then runs the finally block.
                        MessageBox.Show(string.Format("Read program failed.\r\nError: {0}", ex.Message), "Read Sensor Program");
                        return;
                    }
                }   // End lock.

                if (responseCode != Modbus.ModbusErrors.ModbusErrorCodes.NoError)
                {
                    MessageBox.Show("Read program failed.", "Read Sensor Program");
                    return;
                }
                
                pSettings = new FH950ProgramSettings();

                pSettings.LineFrequency = (Sensor.eLineFrequency)values[0];
                // The cast keeps only the low 8 bits, so a register value of 0x0105 becomes 5.
                pSettings.MedianFilterSize = (byte)values[1];

                // The filled combo boxes show the values just read.
                this.ProgramSettingsToInterface(pSettings);

                MessageBox.Show("Read program successful.", "Read Sensor Program");
            }
            finally
            {
                this.m_Owner.SetFooterText(string.Empty);
                this.EnableControls(true);
                this.m_Owner.EnableControls(true);
                this.UseWaitCursor = false;
            }
        }

        /// <summary>
        /// Follows the same connect, lock and restore steps as the Read handler, but writes the
        /// current selections.
        /// </summary>
        private void btnWrite_Click(object sender, EventArgs e)
        {
            try
            {
                this.UseWaitCursor = true;
                this.m_Owner.EnableControls(false);
                this.EnableControls(false);

                if (this.m_Owner.SensorConnected == false)
                {
                    this.m_Owner.ConnectSensor();
                }

                if (this.m_Owner.SensorConnected == false)
                {
                    MessageBox.Show("Must be connected first.", "Write Sensor Program");
                    return;
                }

                // Operation.
                FH950ProgramSettings pSettings = this.ProgramSettingsFromInterface();

                this.m_Owner.SetFooterText("Writing sensor program");

                Modbus.ModbusErrors.ModbusErrorCodes responseCode = 0;

                lock (this.m_Owner.ModbusCommLock)
                {
                    try
                    {
                        ushort[] values = new ushort[2];

                        // Register order matches the Read handler: line frequency first, then
                        // median filter size.
                        values[0] = (ushort)pSettings.LineFrequency;
                        values[1] = pSettings.MedianFilterSize;

                        // Writes both values in one request starting at 40027.
                        responseCode = this.m_Owner.ModbusComm.FH950SensorModbusMaster.PresetMultipleRegisters(this.m_Owner.ModbusAddress, 40027, 2, values);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format("Write program failed.\r\nError: {0}", ex.Message), "Write Sensor Program");
                        return;
                    }
                }   // End lock.

                if (responseCode != Modbus.ModbusErrors.ModbusErrorCodes.NoError)
                {
                    MessageBox.Show("Write program failed.", "Write Sensor Program");
                    return;
                }

                // Success means only that the response code was NoError; the sensor is not read
                // back to confirm the values.
                MessageBox.Show("Write program successful.", "Write Sensor Program");
            }
            finally
            {
                // Runs on every exit path, including the early returns and caught exceptions
                // above.
                this.m_Owner.SetFooterText(string.Empty);
                this.EnableControls(true);
                this.m_Owner.EnableControls(true);
                this.UseWaitCursor = false;
            }
        }
    }
}
