/*
 * Runs a background loop that, once a second, queries the sensor's identity and clock through the
 * owner form's shared Modbus master and reports them through OnSystemInfoEvent. The serial number,
 * model number, firmware and boot versions and the reversed-coil flag are read together until one
 * pass gets all of them, and are then kept. After that, each pass reads only the clock. The event
 * fires only on passes whose clock read succeeded, and it carries the accumulated struct by value.
 * Start, Stop and Stopped follow the same flag protocol as the real-time poller, with Stopped set
 * only once the loop has exited.
 */
using System;
using System.Threading;
using Modbus.Garlavia;
using Modbus;
using System.Windows.Forms;

namespace FH950_Sensor.SystemInfo
{
    /// <summary>
    /// This thread reads system information from the device.  The OnSystemInfoEvent will be invoked after each
    /// successful read and will contain the data read from the device.
    /// </summary>
    public class SysInfoPollThread
    {
        private const bool DebuggingEnabled = false;

        // structure for returning system info
        public struct FH950SystemInformation
        {
            public string SerialNumber;                         ///< serial number
            public byte ModelNumber;                            ///< model number
            public float FirmwareVersion;                       ///< app code ver
            public float BootVersion;                           ///< boot code ver
            public DateTime InstrumentTime;                     ///< instrument's date and time
            public bool ReversedCoil;                           ///< Reversed Coil Option
        }

        /// <summary>
        /// The struct is passed by value, so each handler receives its own copy, and later passes
        /// do not change what a handler already holds.
        /// </summary>
        public delegate void SystemInfoEventHandler(FH950SystemInformation sysInfo);
        public event SystemInfoEventHandler OnSystemInfoEvent;

        private FH950SystemInformation m_SysInfo = new FH950SystemInformation();

        /// <summary>
        /// Static, so every instance shares one lock for its stop flags.
        /// </summary>
        private static Object m_StopLock = new Object();
        private Thread m_Thread;
        private bool m_Stopped = true;
        private bool m_Stopping = false;
        private frmMain m_Owner = null;

        public SysInfoPollThread(frmMain owner)
        {
            m_Owner = owner;
        }


        public bool Stopped
        {
            get {
                lock (m_StopLock)
                {
                    return m_Stopped;
                }
            }
        }

        private bool Stopping
        {
            get {
                lock (m_StopLock)
                {
                    return m_Stopping;
                }
            }
        }

        public void Start()
        {
            Start(ThreadPriority.Normal);
        }

        /// <summary>
        /// Throws while a previous thread is still running, even if Stop was already called. Wait
        /// for Stopped before restarting.
        /// </summary>
        public void Start(ThreadPriority threadPriority)
        {
            lock (m_StopLock)
            {
                if (!Stopped)
                {
                    throw new SysInfoPollThreadStartException("Thread is already running.");
                }

                m_Stopped = false;
                m_Stopping = false;
            }

            m_Thread = new Thread(new ThreadStart(ThreadWork));
            m_Thread.Priority = threadPriority;
            m_Thread.Start();
        }

        /// <summary>
        /// Sets the request flag only. The loop sees it after its one-second sleep or between
        /// reads, so the exit can lag by a second plus any read in progress.
        /// </summary>
        public void Stop()
        {
            lock (m_StopLock)
            {
                m_Stopping = true;
            }
        }

        private void ThreadWork()
        {
            // Stays true until one pass reads every identity field successfully, so a partial
            // failure retries all of them on the next pass.
            bool firstRead = true;
            bool displayData;
            string serialNumber;
            byte modelNumber, revCoil;
            // Receives the two version registers, application first and then boot.
            ushort[] arData = new ushort[2];
            DateTime sensorDateTime = DateTime.MinValue;
            try
            {
                // Loop until we're done
                while (!Stopping)
                {
                    displayData = false;

                    // Because the sleep comes first, the first report arrives at least one second
                    // after Start.
                    Thread.Sleep(1000);

                    // Without a handler, the pass reads nothing and just sleeps again.
                    if (OnSystemInfoEvent != null)
                    {
                        if (firstRead)
                        {
                            lock (m_Owner.ModbusCommLock)
                            {
                                m_Owner.SetFooterText("Reading sensor serial number");
                                if (m_Owner.ModbusComm.FH950SensorModbusMaster.ReadSerialNumber(m_Owner.ModbusAddress, out serialNumber) == ModbusErrors.ModbusErrorCodes.NoError)
                                {
                                    // Rechecked after the serial number so that a Stop issued
                                    // during that read skips the remaining identity reads.
                                    if (!Stopping)
                                    {
                                        m_Owner.SetFooterText("Reading sensor information");
                                        // The && chain stops at the first failed read. No field is
                                        // stored unless all three reads succeed along with the
                                        // serial number.
                                        if (m_Owner.ModbusComm.FH950SensorModbusMaster.ReadUInt8(m_Owner.ModbusAddress, 40026, out modelNumber) == ModbusErrors.ModbusErrorCodes.NoError &&
                                            m_Owner.ModbusComm.FH950SensorModbusMaster.ReadHoldingRegisters(m_Owner.ModbusAddress, Registers.AppCodeVersion, 2, ref arData) == ModbusErrors.ModbusErrorCodes.NoError &&
                                            m_Owner.ModbusComm.FH950SensorModbusMaster.ReadUInt8(m_Owner.ModbusAddress, 40049, out revCoil) == ModbusErrors.ModbusErrorCodes.NoError)
                                        {
                                            m_SysInfo.SerialNumber = serialNumber;
                                            m_SysInfo.ModelNumber = modelNumber;
                                            // Versions are stored as hundredths, so a register
                                            // value of 123 becomes 1.23.
                                            m_SysInfo.FirmwareVersion = arData[0]/100.0f;
                                            m_SysInfo.BootVersion = arData[1]/100.0f;
                                            m_SysInfo.ReversedCoil = revCoil != 0;
                                            firstRead = false;
                                        }
                                    }
                                }
                            }
                        }

                        if (!Stopping)
                        {
                            // The clock is read only once the identity fields are filled, so no
                            // event is raised with them still empty.
                            if (firstRead == false)
                            {
                                lock (m_Owner.ModbusCommLock)
                                {
                                    m_Owner.SetFooterText("Reading sensor clock");
                                    if (m_Owner.ModbusComm.FH950SensorModbusMaster.ReadTime(m_Owner.ModbusAddress, Registers.ControllerTime, false, ref sensorDateTime) == ModbusErrors.ModbusErrorCodes.NoError)
                                    {
                                        // On a failed clock read, InstrumentTime keeps its last
                                        // value and no event is raised for this pass.
                                        m_SysInfo.InstrumentTime = sensorDateTime;
                                        displayData = true;
                                    }
                                }
                            }
                        }

                        if (displayData)
                        {
                            OnSystemInfoEvent(m_SysInfo);
                        }

                        // Cleared on every pass, whether or not anything was read.
                        m_Owner.SetFooterText(string.Empty);
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception ends polling, and the loop is not restarted.
                MessageBox.Show(ex.Message, "System Information");
            }
            finally
            {
                m_Owner.SetFooterText(string.Empty);
                lock (m_StopLock)
                {
                    m_Stopped = true;
                }
            }
        }
    }
}
