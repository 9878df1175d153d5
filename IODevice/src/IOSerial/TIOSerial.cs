/*
 * Acts as the device-facing serial layer. It holds the link settings, opens a DotNetSerialPort
 * through the ISerialPort interface, and wraps that port's byte reads and writes with retry loops,
 * traffic counters and events. A monitor started in the constructor reports ports being added or
 * removed. Each report rebuilds the cached port list and, if the selected port vanished, closes
 * it. Changing any setting closes an open port, so the new value takes effect only on the next
 * SerialOpen. Every transfer is reported through OnCommTransmitEvent or OnCommReceiveEvent, with
 * byte data given as a hex string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IODevice.IOSerial.VPortMonitor;

namespace IODevice.IOSerial
{
    public class TIOSerial : IIODevice, IDisposable
    {
        /// <summary>
        /// Selects which of the two comm events DoCommEvent raises.
        /// </summary>
        private enum CommEventType { Transmit, Receive };

        /// <summary>
        /// Null until the first SerialOpen creates it, then reused for later opens; Connected
        /// treats null as not connected.
        /// </summary>
        private ISerialPort _SerialPort;
        /// <summary>
        /// Cached snapshot of the monitor's ports. SerialOpen refuses any name not found here, and
        /// RefreshPortList replaces the whole list rather than editing it.
        /// </summary>
        private List<PortInfo> _PortList = new List<PortInfo>();
        public event CommEventHandler OnCommReceiveEvent;
        public event CommEventHandler OnCommTransmitEvent;

        private bool _disposed;

        /// <summary>
        /// Source of port add and remove notifications and of the port list itself.
        /// </summary>
        private IVPortMonitor _portMonitor;

        /// <summary>
        /// Defaults are 19200 baud, 8 data bits, no parity, one stop bit, DTR and RTS off, 3000 ms
        /// timeouts and no retries. The handler is attached before the first refresh and before
        /// monitoring starts, so no change is missed.
        /// </summary>
        public TIOSerial()
        {
            _portMonitor = new WmiVPortMonitor();
            _portMonitor.OnVPortEvent += OnVPortMonitorEvent;

            _SerialBaudRate = 19200;
            _SerialParity = eParity.None;
            _SerialDataBits = 8;
            _SerialStopBits = eStopBits.One;
            _SerialDtrEnable = false;
            _SerialRtsEnable = false;
            _SerialDiscardNull = false;
            _ReadTimeout = 3000;
            _WriteTimeout = 3000;
            _NumRetries = 0;
            _BytesRX = 0;
            _BytesTX = 0;
            RefreshPortList();
            StartVPortMonitor();
        }


        ~TIOSerial()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// An open serial port is closed on Dispose, and the port monitor is released. The flag
        /// makes a second call do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    SerialClose();
                }
                _portMonitor.Dispose();
                _disposed = true;
            }
        }


        /// <summary>
        /// Runs on every monitor report. If the removed port is the selected one, it is closed, and
        /// any error is ignored since the device may already be gone. The list is refreshed for
        /// every event type, which also raises OnPortListChangedEvent.
        /// </summary>
        private void OnVPortMonitorEvent(object sender, VPortEventType eventType, PortInfo portInfo)
        {
            switch (eventType)
            {
                case VPortEventType.Removed:
                    if (SerialPortName == portInfo.PortName)
                    {
                        // Our port got removed - close it 
                        try
                        {
                            SerialClose();
                        }
                        catch { }
                    }
                    break;
                case VPortEventType.Added:
                default:
                    break;
            }
            RefreshPortList();
        }

        /// <summary>
        /// Start and Stop pass straight to the monitor. The constructor already calls Start, so
        /// Stop followed by Start resumes monitoring.
        /// </summary>
        public void StartVPortMonitor()
        {
            _portMonitor.Start();
        }

        public void StopVPortMonitor()
        {
            _portMonitor.Stop();
        }

        #region Public Members

        /// <summary>
        /// Return true of the serial port connected and isopen
        /// </summary>
        public bool Connected
        {
            // The null check comes first because _SerialPort does not exist until the first
            // SerialOpen.
            get { return (_SerialPort != null && _SerialPort.Connected); }
        }

        private string _SerialPortName;
        /// <summary>
        /// Set/Get the name of the serial port to use. The name must be
        /// COMx for the serial port installed, e.g. COM1
        /// </summary>
        public string SerialPortName
        {
            get { return _SerialPortName; }
            set
            {
                // Assigning the current name does nothing. A new name closes any open port first,
                // so the next SerialOpen uses it.
                if (value != _SerialPortName)
                {
                    SerialClose();
                    _SerialPortName = value;
                }
            }
        }

        private int _SerialBaudRate;
        /// <summary>
        /// Set/Get the baud rate of the serial port. Possible values are:
        /// 115200, 57600, 56000, 38400, 19200, 9600, 4800, 2400, 1200, 600, 300, 200
        /// </summary>
        public int SerialBaudRate
        {
            get { return _SerialBaudRate; }
            set
            {
                // Same close-then-store rule as the port name; the value reaches the device only
                // on the next SerialOpen.
                if (value != _SerialBaudRate)
                {
                    SerialClose();
                    _SerialBaudRate = value;
                }
            }
        }

        /// <summary>
        /// Calls SerialOpen numRetries + 1 times, sleeping retryDelay ms after each failure,
        /// including the last one. numRetries 2 with retryDelay 500 gives up to three tries and 1.5
        /// s of sleeping before returning false.
        /// </summary>
        public bool SerialOpen(Int16 numRetries, int retryDelay)
        {
            for (Int16 i = 0; i <= numRetries; i++)
            {
                if (SerialOpen()) return true;
                System.Threading.Thread.Sleep(retryDelay);
            }
            return false;
        }

        /// <summary>
        /// Open the currently selected serial port. 
        /// </summary>
        public bool SerialOpen()
        {

            // An already open port returns true without re-applying settings or raising
            // OnConnectedChangeEvent.
            if (Connected)
            {
                return true;
            }

            // First throws when the selected name is not in the cached port list, and the catch
            // turns that into false. As a result, a null or unlisted name never reaches the port.
            try
            {
                // Make sure the selected port exists
                _PortList.First(L => L.PortName == SerialPortName);

                // Now connect the port
                // Initialize and connect the underlying namespace
                if (!(_SerialPort is IODevice.IOSerial.DotNetSerial.DotNetSerialPort))
                {
                    // Only a DotNetSerialPort is ever created here, so any other ISerialPort held
                    // in _SerialPort would be replaced.
                    _SerialPort = new IODevice.IOSerial.DotNetSerial.DotNetSerialPort();
                }

                // Every stored setting is copied to the port on each open, because the setters of
                // this class only record values while the port is closed.
                _SerialPort.PortName = SerialPortName;
                _SerialPort.BaudRate = SerialBaudRate;
                _SerialPort.Parity = SerialParity;
                _SerialPort.DataBits = SerialDataBits;
                _SerialPort.StopBits = SerialStopBits;
                _SerialPort.DtrEnable = SerialDtrEnable;
                _SerialPort.RtsEnable = SerialRtsEnable;
                _SerialPort.DiscardNull = _SerialDiscardNull;
                _SerialPort.ReadTimeout = _ReadTimeout;
                _SerialPort.WriteTimeout = _WriteTimeout;

                if (_SerialPort.Open())
                {
                    // Fires only on a real transition to open; handlers read Connected to learn
                    // the new state.
                    if (OnConnectedChangeEvent != null) OnConnectedChangeEvent(this, EventArgs.Empty);
                    return true;
                }

                return false;
            }
            catch
            {
                // Any exception, whether from the list lookup or from the port, is reported as
                // false rather than thrown.
                return false;
            }
        }

        /// <summary>
        /// Close the serial port
        /// </summary>
        public void SerialClose()
        {
            // Only an open port is closed and reported. Close errors are swallowed, and the change
            // event still fires afterwards.
            if (Connected)
            {
                try
                {
                    _SerialPort.Close();
                }
                catch
                {
                }
                if (OnConnectedChangeEvent != null) OnConnectedChangeEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Comm events return either text data, in the form of a standard string
        /// or a byte array of data. To make the client easier to write, there are
        /// two methods to handle a comm receive event. 
        /// </summary>
        private void DoCommEvent(CommEventType cType, int bytes, string data)
        {
            // Handlers receive the byte count together with either the text read or a hex
            // rendering of bytes.
            if (cType == CommEventType.Receive)
            {
                if (OnCommReceiveEvent != null) OnCommReceiveEvent(this, bytes, data);
            }
            else
            {
                if (OnCommTransmitEvent != null) OnCommTransmitEvent(this, bytes, data);
            }
        }

        /// <summary>
        /// Renders up to bytes entries of data as two uppercase hex digits each, so 0x0A 0xFF with
        /// bytes = 2 becomes "0AFF". A count larger than the array is capped at its length for the
        /// rendering, but the count passed to handlers stays as given.
        /// </summary>
        private void DoCommEvent(CommEventType cType, int bytes, byte[] data)
        {
            System.Text.StringBuilder sHex = new System.Text.StringBuilder();
            int iNumBytes = data.Length;

            // Limit the number of bytes converted
            if (iNumBytes > bytes) iNumBytes = bytes;

            for (int i = 0; i < iNumBytes; i++)
            {
                sHex.Append(data[i].ToString("X2"));
            }

            DoCommEvent(cType, bytes, sHex.ToString());
        }

        /// <param name="bPurgeRX">
        /// Purge Receive buffer
        /// </param>
        public void Purge(bool bPurgeRX, bool bPurgeTX)
        {
            // Does nothing when the port is closed, so the underlying Purge is only called on an
            // open port.
            if (Connected)
            {
                _SerialPort.Purge(bPurgeRX, bPurgeTX);
            }
        }

        /// <param name="iTimeout">
        /// Timeout in milliseconds to wait for the DSR line to be true
        /// </param>
        /// <returns>
        /// True if the DSR line is true before the iTimeout value is reached</returns>
        public bool WaitForDSR(int iTimeout)
        {
            // Returns false at once when not connected, without waiting iTimeout.
            return (Connected && _SerialPort.WaitForDSR(iTimeout));
        }

        /// <param name="iTimeout">
        /// Timeout in milliseconds to wait for the DCD line to be true
        /// </param>
        /// <returns>
        /// True if the DCD line is true before the iTimeout value is reached
        /// </returns>
        public bool WaitForDCD(int iTimeout)
        {
            return (Connected && _SerialPort.WaitForDCD(iTimeout));
        }

        /// <summary>
        /// Writes the specified character array to the serial port. 
        /// </summary>
        /// <param name="data">
        /// An array of bytes to write to the serial port
        /// </param>
        /// <param name="uiBytes">
        /// The number of bytes to write
        /// </param>
        /// <returns>
        /// The number of bytes written
        /// </returns>
        public uint Write(Byte[] data, uint uiBytes)
        {
            UInt32 ReturnBytes = 0;
            if (Connected)
            {

                // Each pass writes the bytes not yet sent and adds its count to the running total.
                // The loop stops once the total reaches uiBytes, on disconnect, or after
                // _NumRetries extra passes; with _NumRetries 0 there is exactly one write.
                int iRetries = 0;
                do
                {
                    ReturnBytes += _SerialPort.Write(data.Skip((int)ReturnBytes).ToArray(), uiBytes - ReturnBytes);

                    if (!_SerialPort.Connected)
                        break;
                    if (ReturnBytes >= uiBytes)
                        break;
                } while (++iRetries <= _NumRetries);

                // The counter and transmit event are updated even when fewer bytes than requested
                // were written, and the event gets the returned total.
                _BytesTX += ReturnBytes;

                DoCommEvent(CommEventType.Transmit, (int)ReturnBytes, data);

            }

            return ReturnBytes;
        }

        public uint Write(String data, uint uiBytes)
        {
            if (!Connected)
                return 0;

            // uiBytes counts bytes of the UTF-8 encoding, not characters: "é" encodes to 2 bytes.
            Byte[] byteData = System.Text.Encoding.UTF8.GetBytes(data);

            return Write(byteData, uiBytes);
        }

        /// <returns>
        /// if data was found, the data read in byte array, otherwise null
        /// </returns>
        public byte[] ReadAllBytes()
        {
            if (!Connected)
                return null;

            // Bytes accumulate here across retry passes, and the list is emptied only when the
            // method returns.
            List<Byte> Data = new List<Byte>();

            int iRetries = 0;
            do
            {
                try
                {

                    // Reads byte by byte until ReadByte throws, and the empty catch treats that,
                    // such as a read timeout, as the end of the data. A call therefore always
                    // waits at least one ReadTimeout after the last byte.
                    while (_SerialPort.Connected)
                    {
                        Data.Add(_SerialPort.ReadByte());
                    }
                }
                catch
                {
                }

                // A further pass is taken only when nothing was read and the port is still open.
                if (!_SerialPort.Connected)
                    break;
                if (Data.Count != 0)
                    break;

            } while (++iRetries <= _NumRetries);

            // When nothing is read, the method returns null with no event and no counter change.
            if (Data.Count > 0)
            {
                Byte[] data = Data.ToArray();

                DoCommEvent(CommEventType.Receive, data.Length, data);

                _BytesRX += (UInt32)data.Length;

                return data;
            }

            return null;
        }

        public string ReadAllText()
        {
            String data = String.Empty;

            // Returns an empty string, never null, both when closed and when nothing arrives.
            if (!Connected)
                return data;

            byte[] bData = ReadAllBytes();

            if (bData != null)
            {
                data = Encoding.UTF8.GetString(bData, 0, bData.Length);
            }

            return data;

        }

        /// <summary>
        /// Reads up to the specified number of bytes from the serial 
        /// port. 
        /// </summary>
        /// <param name="data">
        /// Data read
        /// </param>
        /// <returns>
        /// Number of bytes read or 0 is none were read or a timeout occurs
        /// </returns>
        public uint Read(ref Byte[] data, uint uiBytes)
        {
            if (!Connected)
                return 0;

            UInt32 ReturnBytes = 0;

            // Reads nothing and returns 0 when uiBytes is zero or data is shorter than uiBytes.
            // data must not be null, and bytes fill it from index 0.
            if ((uiBytes > 0) && (data.Length >= uiBytes))
            {

                int iRetries = 0;
                do
                {
                    try
                    {
                        // Continues until uiBytes bytes arrive or ReadByte throws. A partial fill
                        // followed by a timeout ends the retry loop, because ReturnBytes is then
                        // non-zero.
                        while ((_SerialPort.Connected) && (ReturnBytes < uiBytes))
                        {
                            data[ReturnBytes] = _SerialPort.ReadByte();
                            ReturnBytes++;
                        }
                    }
                    catch
                    {
                    }

                    if (!_SerialPort.Connected)
                        break;
                    if (ReturnBytes != 0)
                        break;

                } while (++iRetries <= NumRetries);

                if (ReturnBytes > 0)
                {
                    _BytesRX += ReturnBytes;
                    DoCommEvent(CommEventType.Receive, (int)ReturnBytes, data);
                }
            }

            return ReturnBytes;
        }
        /// <summary>
        /// Reads up to the specified number of bytes from the serial port.
        /// </summary>
        public uint Read(out String data, uint uiBytes)
        {
            data = String.Empty;
            if (!Connected)
                return 0;

            // The buffer is sized to exactly uiBytes so the size check in the byte Read passes,
            // and only the bytes actually read are decoded.
            Byte[] bData = new Byte[uiBytes];

            UInt32 ReturnBytes = Read(ref bData, uiBytes);

            if (ReturnBytes > 0)
            {
                data = Encoding.UTF8.GetString(bData, 0, (int)ReturnBytes);
            }
            else
            {
                data = String.Empty;
            }

            return ReturnBytes;
        }

        /// <summary>
        /// Reads input from the port up to and including the specified delimiter. 
        /// </summary>
        /// <param name="data">
        /// Data read</param>
        /// <param name="delim">
        /// The delimiter</param>
        /// <returns>
        /// Read up to value</returns>
        public uint ReadDelim(out String data, char delim)
        {
            data = String.Empty;
            if (!Connected)
                return 0;

            UInt32 ReturnBytes = 0;
            StringBuilder value = new StringBuilder();

            int iRetries = 0;
            do
            {
                try
                {
                    // Each byte becomes one char by value, so multi-byte UTF-8 text is not
                    // decoded, and the delimiter is kept at the end of data.
                    char c;
                    do
                    {
                        c = Convert.ToChar(_SerialPort.ReadByte());
                        value.Append(c);
                        ReturnBytes++;
                    } while ((_SerialPort.Connected) && (c != delim));
                    // After a clean finish the retry loop is left at once. A retry happens only
                    // when an exception left nothing read on an open port.
                    break;
                }
                catch
                {
                }

                if (!_SerialPort.Connected)
                    break;
                if (ReturnBytes != 0)
                    break;

            } while (++iRetries <= _NumRetries);

            // Unlike the other reads, the counter update and receive event happen even when
            // nothing was read, with a count of 0.
            _BytesRX += ReturnBytes;

            data = value.ToString();

            DoCommEvent(CommEventType.Receive, (int)ReturnBytes, data);

            return ReturnBytes;
        }

        /// <summary>
        /// Reads input from the port up to and including the specified delimiter. 
        /// </summary>
        /// <param name="data">
        /// Data read</param>
        /// <param name="delim">
        /// The delimiter</param>
        /// <returns>
        /// Read up to value</returns>
        public uint ReadDelim(out Byte[] data, Byte delim)
        {
            data = null;
            if (!Connected)
                return 0;

            UInt32 ReturnBytes = 0;
            Byte c = 0;
            // Same loop as the string version, collecting raw bytes. On an open port that yields
            // nothing, data becomes an empty array rather than null.
            List<Byte> value = new List<Byte>();

            int iRetries = 0;
            do
            {
                try
                {
                    do
                    {
                        c = _SerialPort.ReadByte();
                        value.Add(c);
                        ReturnBytes++;
                    } while ((_SerialPort.Connected) && (c != delim));
                    break;
                }
                catch
                {
                }

                if (!_SerialPort.Connected)
                    break;
                if (ReturnBytes != 0)
                    break;

            } while (++iRetries <= _NumRetries);

            _BytesRX += ReturnBytes;

            data = value.ToArray();

            DoCommEvent(CommEventType.Receive, (int)ReturnBytes, data);

            return ReturnBytes;
        }

        /// <summary>
        /// Extra attempts after the first one for Write and all reads; 0 means a single attempt,
        /// and the byte type caps it at 255.
        /// </summary>
        private byte _NumRetries;
        public byte NumRetries
        {
            get
            {
                return _NumRetries;
            }
            set
            {
                _NumRetries = value;
            }
        }

        private eParity _SerialParity;
        public eParity SerialParity
        {
            get { return _SerialParity; }
            set
            {
                // Like the other link settings, a change closes the port and applies on the next
                // SerialOpen.
                if (value != _SerialParity)
                {
                    SerialClose();
                    _SerialParity = value;
                }
            }
        }

        private int _SerialDataBits;
        public int SerialDataBits
        {
            get { return _SerialDataBits; }
            set
            {
                if (value != _SerialDataBits)
                {
                    SerialClose();
                    _SerialDataBits = value;
                }
            }
        }

        private eStopBits _SerialStopBits;
        public eStopBits SerialStopBits
        {
            get { return _SerialStopBits; }
            set
            {
                if (value != _SerialStopBits)
                {
                    SerialClose();
                    _SerialStopBits = value;
                }
            }
        }

        /// <summary>
        /// Set/Get the state of the DTR line of the serial port.
        /// </summary>
        /// <remarks>
        ///Gets or sets a value indicating whether to enable the 
        ///Data Terminal Ready (DTR) signal during serial communication.
        /// </remarks>
        private bool _SerialDtrEnable;
        public bool SerialDtrEnable
        {
            get { return _SerialDtrEnable; }
            set
            {
                if (value != _SerialDtrEnable)
                {
                    SerialClose();
                    _SerialDtrEnable = value;
                }
            }
        }

        /// <summary>
        /// Set/Get the state of the RTS line of the serial port.
        /// </summary>
        /// <remarks>
        ///Gets or sets a value indicating whether the Request to Send (RTS) 
        ///signal is enabled during serial communication.
        /// </remarks>
        private bool _SerialRtsEnable;
        public bool SerialRtsEnable
        {
            get { return _SerialRtsEnable; }
            set
            {
                if (value != _SerialRtsEnable)
                {
                    SerialClose();
                    _SerialRtsEnable = value;
                }
            }
        }

        private bool _SerialDiscardNull;
        public bool SerialDiscardNull
        {
            get
            {
                return _SerialDiscardNull;
            }
            set
            {
                if (value != _SerialDiscardNull)
                {
                    SerialClose();
                    _SerialDiscardNull = value;
                }
            }
        }

        public UInt32 ReadTimeout
        {
            get
            {
                return _ReadTimeout;
            }
            set
            {
                // Value in milliseconds, handed to the port on open. Because reads end at the
                // first timeout, it also sets how long ReadAllBytes waits after the last byte
                // before returning.
                if (value != _ReadTimeout)
                {
                    SerialClose();
                    _ReadTimeout = value;
                }
            }
        }

        public UInt32 WriteTimeout
        {
            get
            {
                return _WriteTimeout;
            }
            set
            {
                if (value != _WriteTimeout)
                {
                    SerialClose();
                    _WriteTimeout = value;
                }
            }
        }


        private UInt32 _ReadTimeout;
        private UInt32 _WriteTimeout;

        /// <summary>
        /// Running totals updated by Write and the reads. Callers may reset them by assignment, for
        /// example to 0 before a transfer.
        /// </summary>
        private UInt32 _BytesRX;
        public UInt32 BytesRX
        {
            get
            {
                return _BytesRX;
            }
            set
            {
                _BytesRX = value;
            }
        }

        private UInt32 _BytesTX;
        public UInt32 BytesTX
        {
            get
            {
                return _BytesTX;
            }
            set
            {
                _BytesTX = value;
            }
        }

        /// <summary>
        /// Event that happens when the port list changes (USB serial port added or removed)
        /// </summary>
        public event EventHandler OnPortListChangedEvent;

        /// <summary>
        /// Event that happens when the port connection changes. So before starting comm, the
        /// client should check the Connected property. 
        /// </summary>
        public event EventHandler OnConnectedChangeEvent;


        public PortInfo[] PortList
        {
            get
            {
                // Returns a copy, so callers cannot alter the cached list, and arrays already
                // handed out keep their contents after a refresh.
                return _PortList.ToArray();
            }
        }

        // Routine to refresh PortList - should be called whenever PortList may have changed
        private void RefreshPortList()
        {
            // The monitor's order is kept as given, without sorting; PortInfo.CompareTo lets
            // callers order the result by port number.
            _PortList = new List<PortInfo>(_portMonitor.GetPortList());
            if (OnPortListChangedEvent != null) OnPortListChangedEvent(this, EventArgs.Empty);
        }

        #endregion
    }
}
