/*
 * Wraps a Socket supplied by the caller as a byte and text device. Writes retry until every
 * requested byte is sent or the send deadline passes. Reads either wait for a fixed count, drain
 * whatever is queued, or collect bytes up to a delimiter. Each successful transfer adds to the RX
 * or TX counter and raises the matching event with the data as hex or text. All timeouts are the
 * socket's own ReceiveTimeout and SendTimeout in milliseconds, and the class never connects,
 * closes or disposes that socket.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Collections;

namespace IODevice
{
    public class TIOTCPSocket : IIODevice
    {
        #region Member Variables

        /// <summary>
        /// While this is null, every I/O call does nothing and returns 0, null or an empty string.
        /// </summary>
        private Socket m_Socket;
        private SocketFlags m_ReadSocketFlags;
        private SocketFlags m_WriteSocketFlags;
        /// <summary>
        /// Running byte totals that only successful transfers add to; BytesRX and BytesTX let
        /// callers reset them.
        /// </summary>
        private UInt32 m_BytesRX;
        private UInt32 m_BytesTX;

        #endregion Member Variables

        #region ICommEvent Members

        public event CommEventHandler OnCommReceiveEvent;
        public event CommEventHandler OnCommTransmitEvent;

        private enum CommEventType
        {
            Transmit,
            Receive
        }

        /// <summary>
        /// Handlers run synchronously on the thread doing the I/O, so a slow handler delays the
        /// read or write that raised it.
        /// </summary>
        private void DoCommEvent(CommEventType cType, int bytes, String data)
        {
            if (cType == CommEventType.Receive)
            {
                if (OnCommReceiveEvent != null)
                {
                    OnCommReceiveEvent.Invoke(this, bytes, data);
                }
            }
            else
            {
                if (OnCommTransmitEvent != null)
                {
                    OnCommTransmitEvent.Invoke(this, bytes, data);
                }
            }
        }

        /// <summary>
        /// Renders at most min(bytes, data.Length) bytes as uppercase hex pairs, so a partly filled
        /// buffer shows only what was transferred: bytes 3 over {0x01, 0xAB, 0xFF, 0x00} gives
        /// 01ABFF.
        /// </summary>
        private void DoCommEvent(CommEventType cType, int bytes, byte[] data)
        {
            StringBuilder sb = new StringBuilder();
            int iNumBytes = (bytes < data.Length) ? bytes : data.Length;
            for (int i = 0; i < iNumBytes; ++i)
                sb.Append(data[i].ToString("X2"));

            DoCommEvent(cType, bytes, sb.ToString());
        }

        #endregion ICommEvent Members
        #region The IO Device

        public TIOTCPSocket()
            : base()
        {
            m_Socket = null;
            m_ReadSocketFlags = SocketFlags.None;
            m_WriteSocketFlags = SocketFlags.None;
            m_BytesRX = 0;
            m_BytesTX = 0;
        }

        #region Receive Buffer Management

        /// <summary>
        /// Reads queued bytes one at a time until Available reports zero; data arriving after that
        /// check stays queued, and socket errors end the purge silently.
        /// </summary>
        public void Purge(bool bPurgeRX, bool bPurgeTX)
        {
            if (Connected)
            {
                if (bPurgeRX)
                {
                    byte[] buf = new byte[1];
                    try
                    {
                        while (m_Socket.Available > 0)
                        {
                            m_Socket.Receive(buf, 1, m_ReadSocketFlags);
                        }
                    }
                    catch { }
                }
            }
        }

        #endregion Receive Buffer Management

        #region Write Methods

        /// <summary>
        /// Returns the number of bytes actually sent: 0 when not connected, when uiBytes is 0 or
        /// when data is shorter than uiBytes. Socket exceptions are swallowed and the send is
        /// retried until the deadline.
        /// </summary>
        public UInt32 Write(byte[] data, UInt32 uiBytes)
        {
            UInt32 uiRes = 0;
            if ((Connected) && (uiBytes > 0) && (data.Length >= uiBytes))
            {
                // With SendTimeout 0 this deadline is already reached, so the loop makes a single
                // pass.
                int timeOut = m_Socket.SendTimeout + Environment.TickCount;
                do
                {
                    try
                    {
                        // The offset skips what earlier partial sends delivered, so a retry
                        // continues where the last one stopped.
                        int sent = m_Socket.Send(data, (int)uiRes, (int)(uiBytes - uiRes), m_WriteSocketFlags);
                        uiRes += (UInt32)sent;
                        if (sent > 0)
                            timeOut = m_Socket.SendTimeout + Environment.TickCount;
                    }
                    catch { }
                } while ((uiRes != uiBytes) && (timeOut > Environment.TickCount));
                m_BytesTX += uiRes;

                DoCommEvent(CommEventType.Transmit, (int)uiRes, data);
            }
            return uiRes;
        }

        /// <summary>
        /// uiBytes counts UTF-8 bytes, not characters: é encodes to 2 bytes, and a count above the
        /// encoded length sends nothing and returns 0.
        /// </summary>
        public UInt32 Write(String data, UInt32 uiBytes)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(data);
            return Write(buffer, uiBytes);
        }

        #endregion Write Methods
        #region Read Methods

        /// <summary>
        /// Returns null, not an empty array, when nothing arrived or the socket is not connected; a
        /// socket error ends the drain but keeps the bytes gathered so far.
        /// </summary>
        public byte[] ReadAllBytes()
        {
            if (Connected)
            {
                ArrayList received = new ArrayList();
                byte[] buf = new byte[1];
                try
                {
                    // ReceiveTimeout is in milliseconds and Poll takes microseconds, hence the
                    // factor 1000; after the wait only bytes already queued are drained.
                    if (m_Socket.Poll(m_Socket.ReceiveTimeout * 1000, SelectMode.SelectRead))
                    {
                        while (m_Socket.Available > 0)
                        {
                            if (m_Socket.Receive(buf, 1, m_ReadSocketFlags) == 1)
                            {
                                received.Add(buf[0]);
                            }
                        }
                    }
                }
                catch
                {
                }
                if (received.Count > 0)
                {
                    byte[] data = (byte[])received.ToArray(typeof(byte));
                    m_BytesRX += (uint)data.Length;
                    DoCommEvent(CommEventType.Receive, data.Length, data);
                    return data;
                }
            }
            return null;
        }

        public string ReadAllText()
        {
            String data = String.Empty;
            byte[] buf = ReadAllBytes();
            if (buf != null)
            {
                data = System.Text.Encoding.UTF8.GetString(buf, 0, buf.Length);
            }
            return data;
        }

        /// <summary>
        /// Fills data from index 0 until uiBytes bytes arrive. The first Poll waits ReceiveTimeout
        /// and each later one waits 0.5 s (500000 µs), so the pieces of a message must follow each
        /// other closely. A Poll timeout, or a 0-byte Receive from a closed peer, ends the loop
        /// with what was read. Exceptions from Poll or Receive reach the caller.
        /// </summary>
        public UInt32 Read(ref byte[] data, UInt32 uiBytes)
        {
            UInt32 uiRes = 0;

            if ((Connected ) && (uiBytes > 0) && (data.Length >= (Int32)uiBytes))
            {
                int timeout = m_Socket.ReceiveTimeout * 1000;
                int rx;
                do
                {
                    if (!m_Socket.Poll(timeout, SelectMode.SelectRead))
                        break;

                    // Asking only for the bytes still missing keeps the call from writing past
                    // index uiBytes - 1.
                    rx = m_Socket.Receive(data, (int)uiRes, (int)(uiBytes - uiRes), m_ReadSocketFlags);
                    if (rx > 0)
                    {
                        uiRes += (uint)rx;
                    }
                    else
                        break;

                    timeout = 500000;
                }
                while (uiRes < uiBytes);

            }

            if (uiRes > 0)
            {
                m_BytesRX += uiRes;
                DoCommEvent(CommEventType.Receive, (int)uiRes, data);
            }

            return (uiRes);
        }

        /// <summary>
        /// Returns the byte count, which exceeds the character count for multi-byte UTF-8 text.
        /// </summary>
        public UInt32 Read(out String data, UInt32 uiBytes)
        {
            byte[] buffer = new byte[uiBytes];
            UInt32 uiRes = Read(ref buffer, uiBytes);

            if (uiRes > 0)
                data = Encoding.UTF8.GetString(buffer, 0, (int)uiRes);
            else
                data = "";
            return (uiRes);
        }

        /// <summary>
        /// Reads until the delimiter, which stays in the result, or until ReceiveTimeout
        /// milliseconds pass with no new byte, since each byte restarts the deadline. Bytes after
        /// the delimiter stay queued for the next read. Each byte is cast straight to a char, so
        /// values map one to one onto U+0000 to U+00FF and UTF-8 sequences are not decoded.
        /// </summary>
        public UInt32 ReadDelim(out String data, Char delim)
        {
            UInt32 uiRes = 0;
            data = String.Empty;

            if (Connected)
            {
                byte[] buffer = new byte[1];
                char val = '\x00';
                bool bReceived;

                int timeOut = m_Socket.ReceiveTimeout + Environment.TickCount;
                StringBuilder sb = new StringBuilder();

                do
                {
                    bReceived = false;
                    try
                    {
                        while (m_Socket.Available > 0)
                        {
                            if (m_Socket.Receive(buffer, 1, m_ReadSocketFlags) == 1)
                            {
                                val = (char)buffer[0];
                                sb.Append(val);
                                ++uiRes;
                                bReceived = true;
                                if (val == delim)
                                    break;
                            }
                        }
                        if (bReceived)
                            timeOut = m_Socket.ReceiveTimeout + Environment.TickCount;
                    }
                    catch { }
                }
                while ((val != delim) && (timeOut > Environment.TickCount));

                if (uiRes > 0)
                {
                    data = sb.ToString();
                    m_BytesRX += uiRes;
                    DoCommEvent(CommEventType.Receive, (int)uiRes, data);
                }
            }

            return (uiRes);
        }

        /// <summary>
        /// Uses the same deadline and delimiter rules as the character version; data stays null
        /// when nothing arrived.
        /// </summary>
        public UInt32 ReadDelim(out byte[] data, byte delim)
        {
            UInt32 uiRes = 0;
            data = null;

            if (Connected)
            {
                byte[] buffer = new byte[1];
                bool bReceived;

                int timeOut = m_Socket.ReceiveTimeout + Environment.TickCount;
                ArrayList list = new ArrayList();

                do
                {
                    bReceived = false;
                    try
                    {
                        while (m_Socket.Available > 0)
                        {
                            if (m_Socket.Receive(buffer, 1, m_ReadSocketFlags) == 1)
                            {
                                list.Add(buffer[0]);
                                ++uiRes;
                                bReceived = true;
                                if (buffer[0] == delim)
                                    break;
                            }
                        }
                        if (bReceived)
                            timeOut = m_Socket.ReceiveTimeout + Environment.TickCount;
                    }
                    catch { }
                }
                while ((buffer[0] != delim) && (timeOut > Environment.TickCount));

                if (uiRes > 0)
                {
                    data = (byte[])list.ToArray(typeof(byte));
                    m_BytesRX += uiRes;
                    DoCommEvent(CommEventType.Receive, (int)uiRes, data);
                }
            }

            return (uiRes);
        }

        #endregion Read Methods
        #region Port Members

        public Socket Socket_
        {
            get
            { return m_Socket; }
            set
            { m_Socket = value; }
        }

        public SocketFlags ReadSocketFlags
        {
            get
            { return m_ReadSocketFlags; }
            set
            { m_ReadSocketFlags = value; }
        }

        public SocketFlags WriteSocketFlags
        {
            get
            { return m_WriteSocketFlags; }
            set
            { m_WriteSocketFlags = value; }
        }

        public Boolean Connected
        {
            get { return ((m_Socket != null) && (m_Socket.Connected)); }
        }

        /// <summary>
        /// The value lives on the assigned socket, so replacing Socket_ brings in that socket's own
        /// value; without a socket both accessors throw.
        /// </summary>
        public UInt32 ReadTimeout
        {
            get
            {
                if (m_Socket != null)
                    return (UInt32)m_Socket.ReceiveTimeout;
                throw new ArgumentNullException("A TCP socket must be assigned.");
            }
            set
            {
                if (m_Socket != null)
                    m_Socket.ReceiveTimeout = (Int32)value;
                else
                    throw new ArgumentNullException("A TCP socket must be assigned.");
            }
        }

        public UInt32 WriteTimeout
        {
            get
            {
                if (m_Socket != null)
                    return (UInt32)m_Socket.SendTimeout;
                throw new ArgumentNullException("A TCP socket must be assigned.");
            }
            set
            {
                if (m_Socket != null)
                    m_Socket.SendTimeout = (Int32)value;
                else
                    throw new ArgumentNullException("A TCP socket must be assigned.");
            }
        }

        public UInt32 BytesRX
        {
            get
            { return m_BytesRX; }
            set
            { m_BytesRX = value; }
        }

        public UInt32 BytesTX
        {
            get
            { return m_BytesTX; }
            set
            { m_BytesTX = value; }
        }

        #endregion Port Members
        #endregion The IO Device
    }
}
