/*
 * Checks the system-information page against a sensor reached through GuiSession. The tests cover
 * the values the page shows after connecting, and whether its writes of serial number, model, coil
 * direction and clock reach the sensor. They also cover the messages it gives for a bad serial
 * number and for a session started with --locked. Written values are read back straight from the
 * Modbus master rather than from the page.
 */
using System;
using System.Windows.Forms;
using FH950_Sensor.SystemInfo;
using Modbus.Garlavia;
using Xunit;

namespace FH950.Tests.Gui
{
    public class SystemInfoTests
    {
        private static SystemInfoUC ShowConnected(GuiSession gui)
        {
            gui.Connect();
            SystemInfoUC page = gui.Page<SystemInfoUC>("systemInfoUC");
            gui.ShowPage(page);
            TextBox serial = GuiSession.Field<TextBox>(page, "tbSerialNumber");
            // A 12-character serial number in the text box is the sign that the page has finished
            // reading the sensor. The wait is up to 10 s.
            gui.WaitFor(() => serial.Text.Length == 12, 10000, "serial number shown");
            return page;
        }

        [Fact]
        public void ShowsTheSensorAndWritesSystemInfoAndTime()
        {
            using (GuiSession gui = new GuiSession())
            {
                SystemInfoUC page = ShowConnected(gui);
                Assert.Equal("095000001234", gui.Ui(() => GuiSession.Field<TextBox>(page, "tbSerialNumber").Text));
                Assert.Equal("Velocity & Level", gui.Ui(() => GuiSession.Field<ComboBox>(page, "cbModelNumber").Text));
                Assert.Equal("1.00", gui.Ui(() => GuiSession.Field<TextBox>(page, "tbFirmwareVersion").Text));
                Assert.Equal("1.00", gui.Ui(() => GuiSession.Field<TextBox>(page, "tbBootVersion").Text));
                DateTimePicker time = GuiSession.Field<DateTimePicker>(page, "dtpTime");
                Assert.InRange(Math.Abs((gui.Ui(() => time.Value) - DateTime.Now).TotalSeconds), 0, 5);

                gui.Ui(() =>
                {
                    GuiSession.Field<TextBox>(page, "tbSerialNumber").Text = "0123456789AB";
                    GuiSession.Field<ComboBox>(page, "cbModelNumber").SelectedIndex = 0;
                    GuiSession.Field<CheckBox>(page, "cbxReversedCoil").Checked = true;
                });
                gui.Click(page, "btnWriteSysInfo");
                // A re-enabled write button is taken as the end of the write.
                gui.WaitFor(() => GuiSession.Field<Button>(page, "btnWriteSysInfo").Enabled, 20000, "write done");

                gui.Ui(() =>
                {
                    GuiSession.Field<DateTimePicker>(page, "dtpDate").Value = new DateTime(2031, 3, 4);
                    time.Value = new DateTime(2031, 3, 4, 5, 6, 7);
                });
                gui.Click(page, "btnWriteTime");
                gui.WaitFor(() => GuiSession.Field<Button>(page, "btnWriteTime").Enabled, 10000, "time written");

                string serialNumber;
                byte model, coil;
                DateTime clock = DateTime.MinValue;
                // ModbusCommLock is held across all four reads so the page's own Modbus traffic
                // cannot interleave with them.
                lock (gui.Main.ModbusCommLock)
                {
                    var master = gui.Main.ModbusComm.FH950SensorModbusMaster;
                    master.ReadSerialNumber(247, out serialNumber);
                    master.ReadUInt8(247, 40026, out model);
                    master.ReadUInt8(247, 40049, out coil);
                    master.ReadTime(247, Registers.ControllerTime, false, ref clock);
                }
                Assert.Equal("0123456789AB", serialNumber);
                // Model index 0 reads back as 0, and the checked reversed-coil box reads back as
                // 1.
                Assert.Equal(0, model);
                Assert.Equal(1, coil);
                // The sensor clock keeps running after it is set, so it may read up to 3 s past
                // the written time.
                Assert.InRange((clock - new DateTime(2031, 3, 4, 5, 6, 7)).TotalSeconds, 0, 3);
            }
        }

        [Fact]
        public void SerialNumberMustBeTwelveHexDigitsAndALockedSensorRefuses()
        {
            using (GuiSession gui = new GuiSession("--locked"))
            {
                SystemInfoUC page = ShowConnected(gui);
                gui.Ui(() => GuiSession.Field<TextBox>(page, "tbSerialNumber").Text = "0123456789AG");
                gui.Click(page, "btnWriteSysInfo");
                // G is not a hex digit, so validation rejects the entry before any write.
                Assert.Equal("Write System Info: Invalid serial number entered.\nMust be exactly 12 hexidecimal characters.", gui.WaitForMessage());

                gui.Ui(() => GuiSession.Field<TextBox>(page, "tbSerialNumber").Text = "0123456789AB");
                gui.Click(page, "btnWriteSysInfo");
                // A valid serial number passes validation, and the sensor in a --locked session
                // then refuses the write.
                Assert.Equal("Write System Information: Write failed.", gui.WaitForMessage());
            }
        }
    }
}
