/*
 * Test helper: FH950 Sensor's main window on a UI thread of its own, with the sensor stand-in on
 * the serial link. Dialogs the program opens are answered the way a user would: message boxes
 * are recorded and closed with OK or Yes, the Connect dialog gets the link's port and the next
 * address to enter, a save dialog the file name and type set here, and any other its OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FH950_Sensor;
using FH950_Sensor.Dialogs;
using Xunit;

namespace FH950.Tests.Gui
{
    public sealed class GuiSession : IDisposable
    {
        private readonly SensorStandIn m_Sensor;
        private readonly Thread m_UiThread;
        private readonly List<string> m_Messages = new List<string>();
        private Form m_LastAnswered;
        private int m_LastAnsweredTick;
        private readonly List<Form> m_Clicking = new List<Form>();
        private string m_ConnectAddress;

        public frmMain Main { get; private set; }

        /// <summary>Addresses the Connect dialog is given, the next after each message box; then 247.</summary>
        public Queue<string> ConnectAddresses { get; private set; }

        public string SaveAsPath { get; set; }
        public int SaveAsTypeIndex { get; set; }

        public GuiSession(string sensorOptions = "")
        {
            m_Sensor = new SensorStandIn(sensorOptions);
            ConnectAddresses = new Queue<string>();
            ManualResetEvent shown = new ManualResetEvent(false);
            m_UiThread = new Thread(() =>
            {
                Main = new frmMain();
                System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer { Interval = 100 };
                answerer.Tick += (s, e) => AnswerDialogs();
                Main.Shown += (s, e) => { answerer.Start(); shown.Set(); };
                Application.Run(Main);
                answerer.Dispose();
            });
            m_UiThread.SetApartmentState(ApartmentState.STA);
            m_UiThread.Start();
            Assert.True(shown.WaitOne(30000), "main window did not show");
        }

        public string Device
        {
            get { return m_Sensor.Device; }
        }

        #region Driving the Window

        public T Ui<T>(Func<T> func)
        {
            return (T)Main.Invoke(func);
        }

        public void Ui(Action action)
        {
            Main.Invoke(action);
        }

        /// <summary>
        /// A private field of the window or of one of its pages, e.g. a control.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public T Page<T>(string field) where T : Control
        {
            return Field<T>(Main, field);
        }

        /// <summary>
        /// Selects the tab holding the page, as a click on it would.
        /// </summary>
        public void ShowPage(Control page)
        {
            Ui(() => Field<TabControl>(Main, "tabMain").SelectedTab = (TabPage)page.Parent);
        }

        /// <summary>
        /// Clicks without waiting, so that the dialogs it opens can be answered.
        /// </summary>
        public void Click(Control owner, string button)
        {
            Main.BeginInvoke(new Action(() => Field<Button>(owner, button).PerformClick()));
        }

        public void Connect()
        {
            Main.BeginInvoke(new Action(() => Field<ToolStripButton>(Main, "btnConnect").PerformClick()));
            WaitFor(() => Main.SensorConnected, 10000, "not connected");
        }

        public void WaitFor(Func<bool> condition, int timeout, string what)
        {
            int end = Environment.TickCount + timeout;
            while (!Ui(condition))
            {
                Assert.True(Environment.TickCount - end < 0, "timed out waiting: " + what);
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Waits for a message box and returns its caption and text as "caption: text".
        /// </summary>
        public string WaitForMessage(int timeout = 15000)
        {
            string message = null;
            WaitFor(() =>
            {
                lock (m_Messages)
                {
                    if (m_Messages.Count == 0)
                        return false;
                    message = m_Messages[0];
                    m_Messages.RemoveAt(0);
                    return true;
                }
            }, timeout, "a message box");
            return message;
        }

        #endregion

        #region Answering Dialogs

        private void AnswerDialogs()
        {
            Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != Main && f.Visible);
            if (top == null || m_Clicking.Contains(top) || (top == m_LastAnswered && Environment.TickCount - m_LastAnsweredTick < 1000))
                return;
            m_LastAnswered = top;
            m_LastAnsweredTick = Environment.TickCount;

            if (top is ConnectDlg)
            {
                // The last address again if its OK was lost, the next after a message box.
                if (m_ConnectAddress == null)
                    m_ConnectAddress = ConnectAddresses.Count > 0 ? ConnectAddresses.Dequeue() : "247";
                Field<ComboBox>(top, "cbPorts").SelectedItem = Device;
                Field<TextBox>(top, "tbModbusAddr").Text = m_ConnectAddress;
                ClickLater(top, "OK");
            }
            else if (top.GetType().Name == "MessageBoxForm")
            {
                string text = top.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                    .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(top)).FirstOrDefault(t => t != null && t != top.Text);
                lock (m_Messages)
                    m_Messages.Add(top.Text + ": " + text);
                m_ConnectAddress = null;
                ClickLater(top, top.Controls.OfType<Button>().Any(b => b.Text == "Yes") ? "Yes" : "OK");
            }
            else if (top.Controls.OfType<Button>().Any(b => b.Text == "Save"))
            {
                ComboBox[] combos = top.Controls.OfType<ComboBox>().ToArray();
                combos[0].SelectedIndex = SaveAsTypeIndex;
                combos[1].Text = SaveAsPath;
                ClickLater(top, "Save");
            }
            else if (top.GetType().Name == "DialogForm")
            {
                ClickLater(top, "OK");
            }
        }

        /// <summary>
        /// Clicks once the answer is set; the form is not answered again while its click runs,
        /// e.g. behind the message box that the click opened.
        /// </summary>
        private void ClickLater(Form form, string text)
        {
            Button button = form.Controls.OfType<Button>().First(b => b.Text == text);
            form.BeginInvoke(new Action(() =>
            {
                m_Clicking.Add(form);
                button.PerformClick();
                m_Clicking.Remove(form);
            }));
        }

        #endregion

        public void Dispose()
        {
            if (Main != null && m_UiThread.IsAlive)
            {
                Main.BeginInvoke(new Action(Main.Close));
                m_UiThread.Join(30000);
            }
            m_Sensor.Dispose();
        }
    }
}
