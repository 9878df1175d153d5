/*
 * Adapts System.IO.Ports.SerialPort to ISerialPort, keeping every setting in the wrapped
 * SerialPort instead of in fields. Setters translate between eParity or eStopBits and the
 * framework's Parity and StopBits, and close the port first whenever a value changes. Open and
 * Read swallow exceptions and report failure through Connected or a short count. Write and
 * ReadByte let SerialPort exceptions such as TimeoutException reach the caller, and TIOSerial's
 * read loops rely on that to end.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace IODevice.IOSerial.DotNetSerial
{
    public class DotNetSerialPort : ISerialPort
    {
        /// <summary>
        /// Created once per instance and never disposed by Close, so the same object is reopened on
        /// the next Open.
        /// </summary>
        private SerialPort m_SerialPort;
        public DotNetSerialPort()
        {
            m_SerialPort = new SerialPort();
        }
        #region ISerialPort Members

        /// <summary>
        /// Static pass-through to the names the system reports, in no guaranteed order.
        /// </summary>
        public static string[] GetPortNames()
        {
            return SerialPort.GetPortNames();
        }

        public string PortName
        {
            get
            {
                return m_SerialPort.PortName;
            }
            set
            {
                if (value != m_SerialPort.PortName)
                {
                    Close();
                    m_SerialPort.PortName = value;
                }
            }
        }

        public int BaudRate
        {
            get
            {
                return m_SerialPort.BaudRate;
            }
            set
            {
                if (value != m_SerialPort.BaudRate)
                {
                    Close();
                    m_SerialPort.BaudRate = value;
                }
            }
        }

        public eParity Parity
        {
            get
            {
                // One-to-one mapping; any other framework value is reported as None.
                switch (m_SerialPort.Parity)
                {
                    case System.IO.Ports.Parity.Even:
                        return eParity.Even;
                    case System.IO.Ports.Parity.Mark:
                        return eParity.Mark;
                    case System.IO.Ports.Parity.Odd:
                        return eParity.Odd;
                    case System.IO.Ports.Parity.Space:
                        return eParity.Space;
                    default:
                        return eParity.None;
                }
            }
            set
            {
                // The value is translated first and then compared with the framework value, so
                // assigning the current parity does not close the port.
                System.IO.Ports.Parity parity;
                switch (value)
                {
                    case eParity.Even:
                        parity = System.IO.Ports.Parity.Even;
                        break;
                    case eParity.Mark:
                        parity = System.IO.Ports.Parity.Mark;
                        break;
                    case eParity.Odd:
                        parity = System.IO.Ports.Parity.Odd;
                        break;
                    case eParity.Space:
                        parity = System.IO.Ports.Parity.Space;
                        break;
                    default:
                        parity = System.IO.Ports.Parity.None;
                        break;
                }

                if (parity != m_SerialPort.Parity)
                {
                    Close();
                    m_SerialPort.Parity = parity;
                }
            }
        }

        public int DataBits
        {
            get
            {
                return m_SerialPort.DataBits;
            }
            set
            {
                if (value != m_SerialPort.DataBits)
                {
                    Close();
                    m_SerialPort.DataBits = value;
                }
            }
        }

        public eStopBits StopBits
        {
            get
            {
                switch (m_SerialPort.StopBits)
                {
                    case System.IO.Ports.StopBits.One:
                        return eStopBits.One;
                    case System.IO.Ports.StopBits.OnePointFive:
                        return eStopBits.OnePointFive;
                    case System.IO.Ports.StopBits.Two:
                        return eStopBits.Two;
                    default:
                        return eStopBits.None;
                }
            }
            set
            {
                // eStopBits.None maps to StopBits.None, which SerialPort rejects with
                // ArgumentOutOfRangeException when it differs from the current value.
                System.IO.Ports.StopBits stopbits;
                switch (value)
                {
                    case eStopBits.One:
                        stopbits = System.IO.Ports.StopBits.One;
                        break;
                    case eStopBits.OnePointFive:
                        stopbits = System.IO.Ports.StopBits.OnePointFive;
                        break;
                    case eStopBits.Two:
                        stopbits = System.IO.Ports.StopBits.Two;
                        break;
                    default:
                        stopbits = System.IO.Ports.StopBits.None;
                        break;
                }
                if (stopbits != m_SerialPort.StopBits)
                {
                    Close();
                    m_SerialPort.StopBits = stopbits;
                }
            }
        }

        public bool DtrEnable
        {
            get
            {
                return m_SerialPort.DtrEnable;
            }
            set
            {
                if (value != m_SerialPort.DtrEnable)
                {
                    Close();
                    m_SerialPort.DtrEnable = value;
                }
            }
        }

        public bool RtsEnable
        {
            get
            {
                return m_SerialPort.RtsEnable;
            }
            set
            {
                if (value != m_SerialPort.RtsEnable)
                {
                    Close();
                    m_SerialPort.RtsEnable = value;
                }
            }
        }

        public bool DiscardNull
        {
            get
            {
                // Mono's SerialPort leaves DiscardNull unimplemented and always keeps null bytes.
                try
                {
                    return m_SerialPort.DiscardNull;
                }
                catch (NotImplementedException)
                {
                    return false;
                }
            }
            set
            {
                if (value != DiscardNull)
                {
                    Close();
                    m_SerialPort.DiscardNull = value;
                }
            }
        }

        public bool Connected
        {
            get
            {
                return m_SerialPort.IsOpen;
            }
        }

        public uint ReadTimeout
        {
            get
            {
                // SerialPort uses -1 (InfiniteTimeout) for no timeout, which this cast shows as
                // 4294967295. The setter compares and stores through the int cast, which turns that
                // value back into -1.
                return (uint)m_SerialPort.ReadTimeout;
            }
            set
            {
                if (((int)value) != m_SerialPort.ReadTimeout)
                {
                    Close();
                    m_SerialPort.ReadTimeout = (int)value;
                }
            }
        }

        public uint WriteTimeout
        {
            get
            {
                return (uint)m_SerialPort.WriteTimeout;
            }
            set
            {
                if (((int)value) != m_SerialPort.WriteTimeout)
                {
                    Close();
                    m_SerialPort.WriteTimeout = (int)value;
                }
            }
        }

        public bool Open()
        {
            if (Connected)
            {
                return true;
            }

            // Exceptions from SerialPort.Open, such as a missing port or one already in use, are
            // swallowed; the result is just whether the port ended up open.
            try
            {
                m_SerialPort.Open();
            }
            catch { }

            return Connected;
        }

        public void Close()
        {
            if (Connected)
            {
                m_SerialPort.Close();
            }
        }

        public bool WaitForDSR(int iTimeout)
        {
            bool Found = false;
            // Polls the line every 10 ms until it is asserted or iTimeout ms pass. The line is
            // read at least once, so iTimeout 0 still checks it once, and reading it throws if the
            // port is closed.
            int iStop = System.Environment.TickCount + iTimeout;
            do
            {
                Found = m_SerialPort.DsrHolding;
                System.Threading.Thread.Sleep(10);
            } while (!Found && (iStop > System.Environment.TickCount));
            return Found;
        }

        public bool WaitForDCD(int iTimeout)
        {
            bool Found = false;
            int iStop = System.Environment.TickCount + iTimeout;
            do
            {
                Found = m_SerialPort.CDHolding;
                System.Threading.Thread.Sleep(10);
            } while (!Found && (iStop > System.Environment.TickCount));
            return Found;
        }

        public void Purge(bool bPurgeRX, bool bPurgeTX)
        {
            // Discards data held in the driver buffers; SerialPort throws if the port is closed,
            // which TIOSerial avoids by checking Connected first.
            if (bPurgeRX)
            {
                m_SerialPort.DiscardInBuffer();
            }
            if (bPurgeTX)
            {
                m_SerialPort.DiscardOutBuffer();
            }
        }

        public uint Write(byte[] data, uint uiBytes)
        {
            // SerialPort.Write either completes or throws, for example TimeoutException after
            // WriteTimeout, so the value returned here always equals uiBytes.
            m_SerialPort.Write(data, 0, (int)uiBytes);
            return uiBytes;
        }

        public byte ReadByte()
        {
            // A read timeout throws TimeoutException rather than returning a value, and that
            // exception reaches the caller.
            return (byte)m_SerialPort.ReadByte();
        }

        public uint Read(ref byte[] data, uint uiBytes)
        {
            // Reads at most the smaller of uiBytes and data.Length: uiBytes 10 with a 4-byte array
            // reads up to 4. A timeout partway through ends the loop and returns the count so far.
            int len = (data.Length > uiBytes) ? (int)uiBytes : data.Length;
            UInt32 index = 0;

            if (len > 0)
            {
                try
                {
                    while (m_SerialPort.IsOpen && (index < len))
                    {
                        data[index] = (byte)m_SerialPort.ReadByte();
                        index++;
                    }
                }
                catch { }

            }

            return index;
        }
        #endregion
    }
}
