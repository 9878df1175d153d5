/*
 * Implements ISerialPort directly on a Win32 file handle. Open builds the \\.\ device path, opens
 * it for read and write with CreateFile and applies the line settings with SetCommState and the
 * timeouts with SetCommTimeouts, while Read, Write and Purge act on that same handle through
 * ReadFile, WriteFile and PurgeComm. The handle is
 * the only connection state. Link settings are stored in fields, and changing any of them closes
 * the port so the handle must be opened again. Read, Write, ReadByte and Purge throw
 * InvalidOperationException when the port is not open.
 */
using System;
using Microsoft.Win32.SafeHandles;
using IODevice.Win32;

namespace IODevice.IOSerial.Win32Serial
{
    public class Win32SerialPort : ISerialPort, IDisposable
    {
        /// <summary>
        /// Null before Open and after Close. An invalid handle from a failed CreateFile also reads
        /// as not connected.
        /// </summary>
        private SafeFileHandle _PortHandle;

        private string _PortName;
        private int _BaudRate;
        private eParity _Parity;
        private int _DataBits;
        private eStopBits _StopBits;
        private bool _DtrEnable;
        private bool _RtsEnable;
        private bool _DiscardNull;
        private uint _ReadTimeout;
        private uint _WriteTimeout;

        /// <summary>
        /// Timeouts default to 1250 ms; the other settings keep their type defaults until assigned.
        /// </summary>
        public Win32SerialPort()
        {
            _PortHandle = null;

            // now set defaults.That done, set the low level values
            _ReadTimeout = 1250;
            _WriteTimeout = 1250;

            _disposed = false;
        }

        ~Win32SerialPort()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closing the handle is the only cleanup, and the flag stops a second call from doing
        /// anything.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                Close();
                _disposed = true;
            }
        }

        private bool _disposed;

        #region ISerialPort Members


        public string PortName
        {
            get
            {
                return _PortName;
            }
            set
            {
                // A different value closes the handle, so it must be opened again before further
                // I/O.
                if (value != _PortName)
                {
                    Close();
                    _PortName = value;
                }
            }
        }

        public int BaudRate
        {
            get
            {
                return _BaudRate;
            }
            set
            {
                if (value != _BaudRate)
                {
                    Close();
                    _BaudRate = value;
                }
            }
        }

        public eParity Parity
        {
            get
            {
                return _Parity;
            }
            set
            {
                if (value != _Parity)
                {
                    Close();
                    _Parity = value;
                }
            }
        }

        public int DataBits
        {
            get
            {
                return _DataBits;
            }
            set
            {
                if (value != _DataBits)
                {
                    Close();
                    _DataBits = value;
                }
            }
        }

        public eStopBits StopBits
        {
            get
            {
                return _StopBits;
            }
            set
            {
                if (value != _StopBits)
                {
                    Close();
                    _StopBits = value;
                }
            }
        }

        public bool DtrEnable
        {
            get
            {
                return _DtrEnable;
            }
            set
            {
                if (value != _DtrEnable)
                {
                    Close();
                    _DtrEnable = value;
                }
            }
        }

        public bool RtsEnable
        {
            get
            {
                return _RtsEnable;
            }
            set
            {
                if (value != _RtsEnable)
                {
                    Close();
                    _RtsEnable = value;
                }
            }
        }

        public bool DiscardNull
        {
            get
            {
                return _DiscardNull;
            }
            set
            {
                if (value != _DiscardNull)
                {
                    Close();
                    _DiscardNull = value;
                }
            }
        }

        public bool Connected
        {
            get
            {
                return (_PortHandle != null && !_PortHandle.IsInvalid);
            }
        }

        public uint ReadTimeout
        {
            get
            {
                return _ReadTimeout;
            }
            set
            {
                if (value != _ReadTimeout)
                {
                    Close();
                    _ReadTimeout = value;
                }
            }
        }

        public uint WriteTimeout
        {
            get
            {
                return _WriteTimeout;
            }
            set
            {
                if (value != _WriteTimeout)
                {
                    Close();
                    _WriteTimeout = value;
                }
            }
        }

        public bool Open()
        {
            // Check port status in prior to attempting to open
            if (Connected)
            {
                return true;
            }

            // The \\.\ prefix opens the port through the Win32 device namespace, which ports above
            // COM9 require; "COM12" becomes \\.\COM12.
            string sName = string.Format("\\\\.\\{0}", PortName);

            // Share mode 0 requests exclusive access, so the call fails while another handle holds
            // the port. OpenExisting makes it fail for a port that does not exist.
            _PortHandle = Win32Imports.CreateFile(sName, (uint)(GenericFileAccess.GENERIC_READ | GenericFileAccess.GENERIC_WRITE), 0, IntPtr.Zero,
                (uint)CreateFileDisposition.OpenExisting, 0, IntPtr.Zero);

            if (_PortHandle.IsInvalid)
            {
                return false;
            }

            // Apply the line settings; eParity's order is the DCB's parity numbering.
            DCB dcb = new DCB();
            dcb.DCBlength = (uint)System.Runtime.InteropServices.Marshal.SizeOf(dcb);
            Win32Imports.GetCommState(_PortHandle, ref dcb);
            dcb.BaudRate = (uint)BaudRate;
            dcb.ByteSize = (byte)DataBits;
            dcb.Parity = (byte)Parity;
            dcb.StopBits = (byte)(StopBits == eStopBits.Two ? 2 : (StopBits == eStopBits.OnePointFive ? 1 : 0));
            Win32Imports.SetCommState(_PortHandle, ref dcb);

            // Set up the timeouts for the open port.
            COMMTIMEOUTS config = new COMMTIMEOUTS();

            // ReadIntervalTimeout caps the gap between bytes. The total limit is the constant plus
            // 1 ms per byte requested, so a 1-byte read with the 1250 ms default gives up after
            // 1251 ms, and a 100-byte write after 1350 ms.
            config.ReadIntervalTimeout = ReadTimeout;
            config.ReadTotalTimeoutConstant = ReadTimeout;
            config.WriteTotalTimeoutConstant = WriteTimeout;
            config.WriteTotalTimeoutMultiplier = 1;
            config.ReadTotalTimeoutMultiplier = 1;

            Win32Imports.SetCommTimeouts(_PortHandle, ref config);
            return (Connected);
        }

        public void Close()
        {

            if (Connected)
            {
                // The handle is released and then dropped, so Connected turns false and the next
                // Open creates a new handle.
                Win32Imports.CloseHandle(_PortHandle);
                _PortHandle = null;
            }

        }

        public bool WaitForDSR(int iTimeout)
        {
            return false;
        }

        public bool WaitForDCD(int iTimeout)
        {
            return false;
        }

        public void Purge(bool bPurgeRX, bool bPurgeTX)
        {
            if (!Connected)
                throw new System.InvalidOperationException("Port not open");

            // The RX and TX flag pairs combine, each aborting pending operations and clearing its
            // buffer. With both arguments false, PurgeComm is not called.
            UInt32 flags = 0;
            if (bPurgeRX)
            {
                flags |= (uint)(PurgeComDefs.PURGE_RXABORT | PurgeComDefs.PURGE_RXCLEAR);
            }

            if (bPurgeTX)
            {
                flags |= (uint)(PurgeComDefs.PURGE_TXABORT | PurgeComDefs.PURGE_TXCLEAR);
            }

            if (flags != 0)
            {
                // Now try to perform the purge.
                Win32Imports.PurgeComm(_PortHandle, flags);
            }
        }

        public uint Write(byte[] data, uint uiBytes)
        {
            if (!Connected)
                throw new System.InvalidOperationException("Port not open");

            uint Written;
            // A failed WriteFile reports 0 bytes, and a write timeout can also return fewer bytes
            // than uiBytes.
            if (!Win32Imports.WriteFile(_PortHandle, data, uiBytes, out Written, IntPtr.Zero))
            {
                Written = 0;
            }

            return Written;
        }

        public byte ReadByte()
        {
            if (!Connected)
                throw new System.InvalidOperationException("Port not open");

            // Reads exactly one byte. A timeout or failure with nothing read throws, so callers
            // that read until an exception stop here.
            byte[] data = new byte[1];
            if (Read(ref data, 1) == 1)
            {
                return data[0];
            }
            throw new System.InvalidOperationException("No data available");
        }

        public uint Read(ref byte[] data, uint uiBytes)
        {
            if (!Connected)
                throw new System.InvalidOperationException("Port not open");

            UInt32 BytesRead;
            // data must hold at least uiBytes bytes, since ReadFile fills it from index 0. A
            // failed call returns 0.
            if (!Win32Imports.ReadFile(_PortHandle, data, uiBytes, out BytesRead, IntPtr.Zero))
            {
                BytesRead = 0;
            }

            return BytesRead;
        }

        #endregion
    }
}
