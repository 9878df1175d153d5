/*
 * Drives the application's real-time page through GuiSession and checks what a poll leaves behind:
 * the raw and averaged list views, the total and failed counters, the data queue, and the newest
 * tab-separated log. Poll connects, sets the controls on the UI thread, starts, waits for enough
 * rows and stops. The tests then compare the averaged row with a value recomputed from the raw
 * rows.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FH950_Sensor;
using FH950_Sensor.RealTime;
using Xunit;
using static FH950_Sensor.RealTime.RealtimeCommon;

namespace FH950.Tests.Gui
{
    public class RealTimeTests
    {
        /// <summary>
        /// Logs are looked up under an FH950_Sensor folder in the user's Personal folder, and
        /// NewestLog adds a subfolder for each kind of log.
        /// </summary>
        private static readonly string LogRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "FH950_Sensor");

        /// <summary>
        /// Connects, sets the page up (250 ms queries, logging to file) and runs the poll until
        /// the raw list holds rows, then stops it.
        /// </summary>
        private static RealTimeUC Poll(GuiSession gui, string filter, int filterIdx, int loggingOption, int rows)
        {
            RealTimeUC page = gui.Page<RealTimeUC>("realTimeUC");
            gui.Connect();
            // The filter name picks both the radio button and its combo box, so "RC" selects rbRC
            // and cbRC.
            gui.Ui(() =>
            {
                GuiSession.Field<ComboBox>(page, "cbQueryInterval").SelectedIndex = 0;
                GuiSession.Field<CheckBox>(page, "cbxLogToFile").Checked = true;
                GuiSession.Field<ComboBox>(page, "cbLoggingOption").SelectedIndex = loggingOption;
                GuiSession.Field<RadioButton>(page, "rb" + filter).Checked = true;
                GuiSession.Field<ComboBox>(page, "cb" + filter).SelectedIndex = filterIdx;
            });
            gui.Click(page, "btnStart");
            ListView raw = GuiSession.Field<ListView>(page, "lvData");
            // Waits up to 15 s for the rows. After Stop, a re-enabled Start button is taken as the
            // end of polling, and the thread is then checked to agree.
            gui.WaitFor(() => raw.Items.Count >= rows, 15000, "rows");
            gui.Click(page, "btnStop");
            gui.WaitFor(() => GuiSession.Field<Button>(page, "btnStart").Enabled, 5000, "stopped");
            Assert.True(GuiSession.Field<RealTimePollThread>(page, "m_Thread").Stopped, "polling still runs after Stop");
            return page;
        }

        private static string NewestLog(string folder)
        {
            // Takes the most recently written .tsv file, so older logs from earlier runs are
            // ignored. If there is no .tsv file, Last throws and the test fails.
            return new DirectoryInfo(Path.Combine(LogRoot, folder)).GetFiles("*.tsv").OrderBy(f => f.LastWriteTimeUtc).Last().FullName;
        }

        private static float Cell(ListViewItem item, int column)
        {
            // Reads a list cell as a float in the current culture, so the cell text must use that
            // culture's number format.
            return float.Parse(item.SubItems[column].Text, CultureInfo.CurrentCulture);
        }

        [Fact]
        public void PollsAndLogsRawRowsWithTheMovingAverage()
        {
            using (GuiSession gui = new GuiSession())
            {
                DateTime start = DateTime.UtcNow;
                // Moving-average index 2 with logging option 0. The checks below treat this as a
                // window over the last three raw rows.
                RealTimeUC page = Poll(gui, "MovingAvg", 2, 0, 5);
                ListView raw = GuiSession.Field<ListView>(page, "lvData");
                ListViewItem avg = gui.Ui(() => GuiSession.Field<ListView>(page, "lvDataAvg").Items[0]);
                int count = gui.Ui(() => raw.Items.Count);
                // With 5 rows, for example, the window is rows 2, 3 and 4. The averaged row's
                // column 1 must match their mean within 0.002.
                float expected = gui.Ui(() => Enumerable.Range(count - 3, 3).Average(i => Cell(raw.Items[i], 1)));
                Assert.InRange(gui.Ui(() => Cell(avg, 1)) - expected, -0.002f, 0.002f);
                Assert.Equal(count.ToString(), gui.Ui(() => GuiSession.Field<Label>(page, "lblTotal").Text));
                Assert.Equal("0", gui.Ui(() => GuiSession.Field<Label>(page, "lblFailed").Text));

                string log = NewestLog("RealTimeLogs");
                // The newest log must have been written during this test, with one second of slack
                // before the start.
                Assert.True(File.GetLastWriteTimeUtc(log) >= start.AddSeconds(-1));
                string[] lines = File.ReadAllLines(log);
                Assert.Equal("\"Logging: Raw\"", lines[0]);
                Assert.Equal("\"S/N: 095000001234\"", lines[1]);
                Assert.Equal("\"Firmware Version: 1.00\"", lines[2]);
                Assert.Equal("\"Calibration File Version: 1\"", lines[3]);
                Assert.Contains("\"Rec# 5 - Target: 8.000000 (fps) - Actual: 8002.000000 (cnt)\"", lines);
                // Each line after the PCTime header is one data row, so there must be as many data
                // rows as raw list rows, each with 18 tab-separated fields.
                int header = Array.FindIndex(lines, l => l.StartsWith("\"PCTime\""));
                Assert.Equal(count, lines.Length - header - 1);
                Assert.Equal(18, lines[header + 1].Split('\t').Length);

                int queued = 0;
                ThreadSafeQueue<FH950RealTimeData> queue = GuiSession.Field<ThreadSafeQueue<FH950RealTimeData>>(page, "m_Queue");
                foreach (FH950RealTimeData data in queue)
                    queued++;
                Assert.Equal(queue.Count, queued);

                // A stop that comes before the new thread runs still ends it.
                RealTimePollThread poll = GuiSession.Field<RealTimePollThread>(page, "m_Thread");
                poll.Start();
                poll.Stop();
                // The sleep gives the new thread time to run before Stopped is read.
                Thread.Sleep(1000);
                Assert.True(poll.Stopped, "a stop right after the start was lost");
            }
        }

        [Fact]
        public void FixedPointAverageNeedsAQueryIntervalOfASecondOrLess()
        {
            using (GuiSession gui = new GuiSession())
            {
                RealTimeUC page = gui.Page<RealTimeUC>("realTimeUC");
                gui.Ui(() =>
                {
                    GuiSession.Field<RadioButton>(page, "rbFixedPointAvg").Checked = true;
                    // Index 3 is a query interval above one second, which the start check rejects
                    // for fixed point averaging.
                    GuiSession.Field<ComboBox>(page, "cbQueryInterval").SelectedIndex = 3;
                });
                gui.Click(page, "btnStart");
                Assert.Equal("Real Time: When using \"Fixed Point Averaging\", the \"Query Interval\" must be 1 second or less.", gui.WaitForMessage());
                Assert.False(gui.Main.SensorConnected);

                // One second at 250 ms: the average row is filled after every fourth reading.
                Poll(gui, "FixedPointAvg", 0, 2, 5);
                Assert.Equal("4", gui.Ui(() => GuiSession.Field<ProgressBar>(page, "pbFixedPointProg").Maximum.ToString()));
                Assert.NotEqual(string.Empty, gui.Ui(() => GuiSession.Field<ListView>(page, "lvDataAvg").Items[0].SubItems[1].Text));

                string[] sensorLog = File.ReadAllLines(NewestLog("SensorLogs"));
                int header = Array.IndexOf(sensorLog, "\"Index (mS)\"\t\"Vel Sum\"");
                // The sensor log must hold at least 15 * 4 = 60 rows after its two-column header,
                // and its index column must start at 0.
                Assert.True(sensorLog.Length - header - 1 >= 15 * 4);
                Assert.Equal("0", sensorLog[header + 1].Split('\t')[0]);
            }
        }

        [Fact]
        public void RCFilterLogsTheFilteredRow()
        {
            using (GuiSession gui = new GuiSession())
            {
                // RC filter index 0 with logging option 1, which the log header names "Filtered".
                RealTimeUC page = Poll(gui, "RC", 0, 1, 4);
                ListView raw = GuiSession.Field<ListView>(page, "lvData");
                ListViewItem avg = gui.Ui(() => GuiSession.Field<ListView>(page, "lvDataAvg").Items[0]);
                // RC 2 s at 0.25 s: each reading moves the filtered value 1/9 of the way from 0.
                float filtered = gui.Ui(() => raw.Items.Cast<ListViewItem>().Aggregate(0f, (f, item) => Cell(item, 1) / 9 + f * 8 / 9));
                Assert.InRange(gui.Ui(() => Cell(avg, 1)) - filtered, -0.002f, 0.002f);

                string[] lines = File.ReadAllLines(NewestLog("RealTimeLogs"));
                Assert.Equal("\"Logging: Filtered\"", lines[0]);
                // The third field of the last log line must equal the filtered value exactly as
                // the averaged row shows it.
                Assert.Equal(gui.Ui(() => avg.SubItems[1].Text), lines.Last().Split('\t')[2]);
            }
        }
    }
}
