using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using FH950_Sensor.EventLog;
using FH950_Sensor.FirmwareUpdate;
using Modbus.Garlavia;
using Xunit;

namespace FH950.Tests.Gui
{
    public class FirmwareAndEventLogTests
    {
        /// <summary>
        /// A firmware file as the page expects it: a 14-byte file header, then the image the
        /// sensor stand-in accepts ("F950" and the version x100).
        /// </summary>
        private static void WriteFirmwareFile(string folder, string name, ushort version)
        {
            using (FileStream fs = new FileStream(Path.Combine(folder, name), FileMode.Create))
            {
                fs.Write(new byte[14], 0, 14);
                fs.Write(Encoding.ASCII.GetBytes("F950"), 0, 4);
                // BitConverter uses the machine's byte order, which is little-endian on x86 and
                // x64, so 125 is stored as the bytes 7D 00.
                fs.Write(BitConverter.GetBytes(version), 0, 2);
                // Filler that makes the image 4 + 2 + 700 = 706 bytes after the header.
                fs.Write(new byte[700], 0, 700);
            }
        }

        [Fact]
        public void FirmwareUpdateWritesTheNewestImageAndChecksTheVersion()
        {
            // A new folder for each run, so that no files from an earlier run are listed.
            string folder = Path.Combine(Path.GetTempPath(), "fh950-firmware-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            WriteFirmwareFile(folder, "PVM_SENSOR_0_132_P01_AC_V1_10.bin", 110);
            WriteFirmwareFile(folder, "PVM_SENSOR_0_132_P01_AC_V1_25.bin", 125);
            // Named as the newest version but only 5 bytes long, so it is listed and selected
            // first yet fails to write.
            File.WriteAllBytes(Path.Combine(folder, "PVM_SENSOR_0_132_P01_AC_V1_30.bin"), new byte[5]);
            // Left out of the list, which is expected to hold only the three .bin files.
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not an image");
            // A comma decimal separator (it reaches the window with each call): versions still
            // read from the names' dots.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            using (GuiSession gui = new GuiSession())
            {
                FirmwareUC page = gui.Page<FirmwareUC>("firmwareUC");
                gui.ShowPage(page);
                gui.Ui(() => GuiSession.Field<FolderBrowserDialog>(page, "dlgBrowse").SelectedPath = folder);
                gui.Click(page, "btnBrowse");
                ComboBox files = GuiSession.Field<ComboBox>(page, "cbFiles");
                gui.WaitFor(() => GuiSession.Field<Label>(page, "lblBrowseFolder").Text == folder && files.Items.Count == 3, 5000, "files listed");
                // Newest first, with versions shown in the de-DE format, which uses a comma as the
                // separator.
                Assert.Equal(new[] { "1,30", "1,25", "1,10" }, gui.Ui(() => files.Items.Cast<object>().Select(o => o.ToString()).ToArray()));
                Assert.Equal("PVM_SENSOR_0_132_P01_AC_V1_30.bin", gui.Ui(() => GuiSession.Field<Label>(page, "lblFileName").Text));
                // The program's settings are read by reflection, and the browsed folder is
                // expected to have been stored as FirmwareDirectory.
                object settings = typeof(FirmwareUC).Assembly.GetType("FH950_Sensor.Properties.Settings").GetProperty("Default").GetValue(null);
                Assert.Equal(folder, settings.GetType().GetProperty("FirmwareDirectory").GetValue(settings));

                gui.Connect();
                // The 1.30 file is shorter than its 14-byte header.
                gui.Click(page, "btnStart");
                Assert.StartsWith("Firmware Update: Firmware update failed.", gui.WaitForMessage());
                gui.WaitFor(() => GuiSession.Field<Button>(page, "btnStart").Enabled, 5000, "controls enabled again");
                // Index 1 is the 1.25 file, because the list is sorted newest first.
                gui.Ui(() => files.SelectedIndex = 1);
                gui.Click(page, "btnStart");
                gui.WaitFor(() => GuiSession.Field<ProgressBar>(page, "progressBar1").Value == 100, 10000, "image written");
                Assert.Equal("Firmware Update: Firmware update successful.", gui.WaitForMessage(40000));
                ushort version;
                // The test thread shares the Modbus link with the window, so it takes the window's
                // lock before reading the version register at address 247, the address GuiSession
                // connects with.
                lock (gui.Main.ModbusCommLock)
                    gui.Main.ModbusComm.FH950SensorModbusMaster.ReadUInt16(247, Registers.AppCodeVersion, out version);
                // 125 is the version written into the 1.25 image, so the sensor now reports that
                // image.
                Assert.Equal(125, version);
            }
            Thread.CurrentThread.CurrentCulture = culture;
            Directory.Delete(folder, true);
        }

        [Fact]
        public void EventLogIsReadErasedAndSaved()
        {
            string csv = Path.Combine(Path.GetTempPath(), "fh950-eventlog-" + Guid.NewGuid().ToString("N") + ".csv");
            using (GuiSession gui = new GuiSession())
            {
                EventLogUC page = gui.Page<EventLogUC>("eventLogUC");
                gui.ShowPage(page);
                ListView list = GuiSession.Field<ListView>(page, "lvData");
                gui.Connect();

                gui.Click(page, "btnRead");
                gui.WaitFor(() => list.Items.Count > 0, 10000, "log read");
                // SubItems[2] is the event type text column.
                Assert.Equal("Power Up", gui.Ui(() => list.Items[0].SubItems[2].Text));

                gui.Click(page, "btnErase");
                // The first message box is the erase warning, which GuiSession answers with Yes or
                // OK, and the second reports the result.
                Assert.StartsWith("Erase Event Log: All event data stored in the sensor will be erased.", gui.WaitForMessage());
                Assert.Equal("Event Log: Erase event log successful", gui.WaitForMessage(20000));
                gui.Click(page, "btnRead");
                // After an erase the log holds a single entry, which records the erase.
                gui.WaitFor(() => list.Items.Count == 1 && list.Items[0].SubItems[2].Text == "Event Log Erased", 10000, "erased log read");

                gui.SaveAsPath = csv;
                // The save dialog's type box is set to index 1, and the file is expected to come
                // out as CSV with a quoted header.
                gui.SaveAsTypeIndex = 1;
                gui.Click(page, "btnSave");
                gui.WaitFor(() => File.Exists(csv) && new FileInfo(csv).Length > 0, 10000, "log saved");
            }
            // Read after the window has closed. Empty lines are dropped, so lines[1] is the first
            // record.
            string[] lines = File.ReadAllText(csv).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("\"EvtTime\",\"EvtType\",\"EvtTypeText\",\"EvtData1\",\"EvtData2\"", lines[0]);
            // The erase record has type 6 and two empty data fields, and the time at the start of
            // the line is not checked.
            Assert.EndsWith(",6,Event Log Erased,,", lines[1]);
            File.Delete(csv);
        }
    }
}
