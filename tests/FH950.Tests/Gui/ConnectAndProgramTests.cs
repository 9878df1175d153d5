using System.Windows.Forms;
using FH950_Sensor.Programming;
using IODevice.IOSerial;
using Xunit;

namespace FH950.Tests.Gui
{
    public class ConnectAndProgramTests
    {
        [Fact]
        public void ConnectChecksTheAddressAndOpensThePort()
        {
            using (GuiSession gui = new GuiSession())
            {
                // 300 lies outside 0–247 and brings up the message box checked below, and
                // GuiSession then gives the reopened Connect dialog the next queued address, 12.
                gui.ConnectAddresses.Enqueue("300");
                gui.ConnectAddresses.Enqueue("12");
                gui.Connect();
                Assert.Equal(": Invalid Modbus Address.\r\nRange: 0 - 247", gui.WaitForMessage());
                Assert.Equal(12, gui.Ui(() => gui.Main.ModbusAddress));
                Assert.Equal(gui.Device, gui.Main.ModbusComm.SerialPortName);
                Assert.Equal(19200, gui.Main.ModbusComm.SerialBaudRate);
                Assert.Equal(eParity.Even, gui.Main.ModbusComm.SerialParity);
                Assert.Equal(8, gui.Main.ModbusComm.SerialDataBits);
                Assert.Equal(eStopBits.One, gui.Main.ModbusComm.SerialStopBits);
                // Sets the address back to 247, the value GuiSession enters when no other address
                // is queued.
                gui.Ui(() => gui.Main.ModbusAddress = 247);
            }
        }

        [Fact]
        public void ProgramPageWritesAndReadsTheSettings()
        {
            using (GuiSession gui = new GuiSession())
            {
                ProgramUC page = gui.Page<ProgramUC>("programUC");
                gui.ShowPage(page);
                gui.Connect();
                ComboBox freq = GuiSession.Field<ComboBox>(page, "cbLineFrequency");
                ComboBox median = GuiSession.Field<ComboBox>(page, "cbMedianFilter");

                gui.Ui(() => { freq.SelectedIndex = 1; median.SelectedIndex = 3; });
                gui.Click(page, "btnWrite");
                Assert.Equal("Write Sensor Program: Write program successful.", gui.WaitForMessage());

                // Both boxes are changed before the read, so the values checked below must come
                // from the sensor: index 1 of the frequency box reads back as 50Hz and index 3 of
                // the filter as 7.
                gui.Ui(() => { freq.SelectedIndex = 0; median.SelectedIndex = 0; });
                gui.Click(page, "btnRead");
                Assert.Equal("Read Sensor Program: Read program successful.", gui.WaitForMessage());
                Assert.Equal("50Hz", gui.Ui(() => freq.Text));
                Assert.Equal("7", gui.Ui(() => median.Text));
            }
        }
    }
}
