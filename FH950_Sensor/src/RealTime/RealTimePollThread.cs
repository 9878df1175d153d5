/*
 * Runs a background loop that reads one block of holding registers through the owner form's shared
 * Modbus master, decodes it into a fresh FH950RealTimeData and passes it to OnDataEvent on this
 * poll thread. Start sets the running flags under m_StopLock before it launches the thread. Stop
 * only requests an exit, which the loop notices at its next pass, and Stopped turns true only once
 * ThreadWork has left its loop. Every bus access holds the owner's ModbusCommLock, so other code
 * that takes that lock cannot use the master at the same moment. Between reads the loop sleeps so
 * that each read plus its sleep takes roughly QueryInterval milliseconds.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Modbus.Garlavia.FH950.Sensor;
using static FH950_Sensor.RealTime.RealtimeCommon;

namespace FH950_Sensor.RealTime
{
    /// <summary>
    /// This thread reads realtime data from the sensor.  The OnDataEvent will be invoked after each read
    /// and will contain the data read from the sensor.
    /// </summary>
    public class RealTimePollThread
    {
        private const bool DebuggingEnabled = false;

        /// <summary>
        /// Static, so one lock guards QueryInterval for every instance. The loop reads the property
        /// on each pass, so a new interval applies from the next sleep.
        /// </summary>
        private static Object m_PropLock = new Object();

        public delegate void DataEventHandler(FH950RealTimeData data);
        public event DataEventHandler OnDataEvent;

        private FH950RealTimeData m_Data = new FH950RealTimeData();
        private int m_QueryInterval = 250;      // Time between requests in ms
        private Object m_StopLock = new Object();
        private Thread m_Thread;
        private bool m_Stopped = true;
        private bool m_Stopping = false;
        private frmMain m_Owner = null;

        public RealTimePollThread(frmMain owner)
        {
            m_Owner = owner;
        }

        /// <summary>
        /// Rate to poll the device in ms
        /// </summary>
        public int QueryInterval
        {
            get {
                lock (m_PropLock)
                {
                    return m_QueryInterval;
                }
            }
            set {
                lock (m_PropLock)
                {
                    m_QueryInterval = value;
                }
            }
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
        /// Throws while a previous thread has not yet set Stopped, and Stopped stays false after
        /// Stop until that thread actually leaves its loop. The flags are set under the lock before
        /// the thread exists, so Stopped already reads false when Start returns.
        /// </summary>
        public void Start(ThreadPriority threadPriority)
        {
            lock (m_StopLock)
            {
                if (!Stopped)
                {
                    throw new RealTimePollThreadStartException("Thread is already running.");
                }

                m_Stopped = false;
                m_Stopping = false;
            }

            m_Thread = new Thread(new ThreadStart(ThreadWork));
            m_Thread.Priority = threadPriority;
            m_Thread.Start();
        }

        /// <summary>
        /// Only raises the request flag and returns without waiting. Callers that need the thread
        /// gone must poll Stopped, which can take up to one read plus one QueryInterval.
        /// </summary>
        public void Stop()
        {
            lock (m_StopLock)
            {
                m_Stopping = true;
            }
        }


        /// <summary>
        /// Joins two registers, low word first, into a 32-bit pattern and reinterprets it as an
        /// IEEE float. For example, registers 0x0000 then 0x3F80 give 0x3F800000, which is 1.0f. If
        /// the second word falls outside the array, it returns 0.0f instead of throwing.
        /// </summary>
        private float GetSingle(ushort[] arData, ushort startPos)
        {
            if (startPos + 1 >= arData.Length) // bounds check
            {
                return 0.0f;
            }

            int val;

            val = arData[startPos] & 0xffff;
            val += (arData[startPos + 1] & 0xffff) << 16;
            return BitConverter.ToSingle(BitConverter.GetBytes(val), 0);
        }

        /// <summary>
        /// Uses the same low-word-first join but keeps the value signed. A high word of 0xFFFF sets
        /// the sign bit, so the pair 0xFFFF, 0xFFFF gives -1. Returns 0 when the pair does not fit
        /// in the array.
        /// </summary>
        private int GetInt32(ushort[] arData, ushort startPos)
        {
            if (startPos + 1 >= arData.Length) // bounds check
            {
                return 0;
            }

            int val;

            val = arData[startPos] & 0xffff;
            val += (arData[startPos + 1] & 0xffff) << 16;

            return val;
        }

        /// <summary>
        /// Uses the same join with the bits reinterpreted as unsigned, so the pair 0xFFFF, 0xFFFF
        /// gives 4294967295 rather than -1.
        /// </summary>
        private UInt32 GetUInt32(ushort[] arData, ushort startPos)
        {
            if (startPos + 1 >= arData.Length) // bounds check
            {
                return 0;
            }

            Int32 val;

            val = arData[startPos] & 0xffff;
            val += (arData[startPos + 1] & 0xffff) << 16;
            return BitConverter.ToUInt32(BitConverter.GetBytes(val), 0);
        }

        /// <summary>
        /// Bits 5 to 28 of the raw reading form a 24-bit magnitude, and bit 29 marks the sign, with
        /// set meaning positive. The resulting voltage spans about -1.25 V to +1.25 V in steps of
        /// 1.25/2^24 V.
        /// </summary>
        private void LevelADCCalculations(UInt32 levelADC32, out UInt32 levelADC24, out float levelVoltage)
        {
            levelADC24 = (levelADC32 & 0x1FFFFFE0) >> 5;

            // calculate the level voltage
            // if the msb of the 30-bit number is set, it's positive, counting up from zero
            if ((levelADC32 & 0x20000000) != 0)
            {
                // Example: a 24-bit value of 0x800000 (8388608) gives 8388608 * 1.25 / 16777216 =
                // 0.625 V.
                levelVoltage = levelADC24 * 1.25f / (float)Math.Pow(2, 24);
            }
            else // it's negative
            {
                // Offset by 2^24, so the same 0x800000 with bit 29 clear gives (8388608 -
                // 16777216) * 1.25 / 16777216 = -0.625 V, and a value of 0 gives the bottom of the
                // range, -1.25 V.
                levelVoltage = (levelADC24 - (float)Math.Pow(2, 24)) * 1.25f / (float)Math.Pow(2, 24);
            }
        }

        /// <summary>
        /// Body of the poll thread. Any exception ends the loop after its message is shown. The
        /// finally block always clears the footer and marks the poller stopped, so Start can be
        /// called again.
        /// </summary>
        private void ThreadWork()
        {
            bool firstRead = true;
            // Reused across passes. The read fills it by reference, and its size comes from
            // NumRegisters.
            ushort[] arData = new ushort[NumRegisters];

            try
            {
                // Loop until we're done
                while (!Stopping)
                {
                    // Taken before the read so that the sleep at the end subtracts the time spent
                    // on the bus and in the handler.
                    UInt32 modbusReadTime = (uint)Environment.TickCount;

                    // Each reading gets its own object: the page queues and averages them.
                    m_Data = new FH950RealTimeData();

                    // Copied to a local so that a handler removed by another thread between the
                    // null check and the call cannot leave a null delegate. With no handler
                    // attached, the pass skips the bus entirely and only sleeps.
                    DataEventHandler dataEvent = OnDataEvent;
                    if (dataEvent != null)
                    {
                        bool readSuccessful = false;

                        m_Owner.SetFooterText("Reading sensor data");

                        lock (m_Owner.ModbusCommLock)
                        {
                            // The counters on the shared master are zeroed once per thread run, so
                            // the counts sent with each reading cover commands issued since this
                            // thread started.
                            if (firstRead)
                            {
                                m_Owner.ModbusComm.FH950SensorModbusMaster.TotalCommandCount = 0;
                                m_Owner.ModbusComm.FH950SensorModbusMaster.FailedCommandCount = 0;
                                firstRead = false;
                            }

                            // read the data - assume it all gets read ok
                            if (m_Owner.ModbusComm.FH950SensorModbusMaster.ReadHoldingRegisters(m_Owner.ModbusAddress, StartRegister, NumRegisters, ref arData) == Modbus.ModbusErrors.ModbusErrorCodes.NoError)
                            {
                                readSuccessful = true;
                            }

                            // Copied while the lock is still held, so no other command can change
                            // the counters between this read and the copy.
                            m_Data.TotalCommandCount = m_Owner.ModbusComm.FH950SensorModbusMaster.TotalCommandCount;
                            m_Data.FailedCommandCount = m_Owner.ModbusComm.FH950SensorModbusMaster.FailedCommandCount;
                        }

                        if (readSuccessful)
                        {
                            // Fill in the data structure
                            m_Data.PCTime = DateTime.Now;

                            // Register offsets are fixed. Single registers are copied directly,
                            // while two-register values go through the helpers above, which treat
                            // the lower-numbered register as the low word.
                            m_Data.LineFrequency = (eLineFrequency)arData[0];
                            m_Data.MedianFilterSize = arData[1];
                            m_Data.StatusField = arData[2];
                            m_Data.CalibratedLevel = GetSingle(arData, 3);
                            m_Data.CalibratedVelocity = GetSingle(arData, 5);
                            m_Data.ConductivityPct = GetSingle(arData, 7);
                            m_Data.ConductivityValue = GetSingle(arData, 9);
                            m_Data.Temperature = GetSingle(arData, 11);
                            m_Data.LevelADC32 = GetUInt32(arData, 13);
                            m_Data.VelocityPlusADC = arData[15];
                            m_Data.VelocityMinusADC = arData[16];
                            m_Data.VelocitySumADC = GetInt32(arData, 17);
                            m_Data.TemperatureADC = arData[19];
                            m_Data.MagnetCheckADC = arData[20];
                            m_Data.LevelCheckADC = arData[21];
                            m_Data.MeasurementIndex = GetUInt32(arData, 23);

                            // The fifteen signed values occupy register pairs 25–26 through 53–54.
                            ushort j = 25;
                            for (int i = 0; i < 15; ++i)
                            {
                                m_Data.VelocitySum[i] = GetInt32(arData, j);
                                j += 2;
                            }

                            // The derived level fields are computed from the raw level word stored
                            // just above.
                            LevelADCCalculations(m_Data.LevelADC32, out m_Data.LevelADC24, out m_Data.LevelVoltage);

                            m_Data.SensorDataValid = true;
                        }
                        else
                        {
                            // A failed read is still reported, stamped with the time and flagged
                            // invalid, so handlers see every poll attempt.
                            m_Data.PCTime = DateTime.Now;
                            m_Data.SensorDataValid = false;
                        }

                        dataEvent(m_Data);

                        m_Owner.SetFooterText(string.Empty);
                    }

                    // Sleep until it's time to read again
                    int sleepTime = QueryInterval - (int)(Environment.TickCount - modbusReadTime);

                    // Example with QueryInterval 250: a pass taking 70 ms sleeps 180 ms. A pass
                    // taking 300 ms gives -50 and falls back to a full 250 ms sleep rather than
                    // reading again at once.
                    if (sleepTime >= 0)
                    {
                        Thread.Sleep(sleepTime);
                    }
                    else
                    {
                        Thread.Sleep(QueryInterval);
                    }
                }
            }
            catch (Exception ex)
            {
                // Shown from the poll thread itself, and the loop does not resume afterwards.
                MessageBox.Show(ex.Message, "Real Time");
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
