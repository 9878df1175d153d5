/*
 * The serial port that TIOSerial drives: link settings, open and close, modem line waits, purge
 * and byte I/O. DotNetSerialPort implements it on System.IO.Ports.SerialPort and Win32SerialPort
 * on a Win32 file handle. ReadByte throws when nothing arrives within ReadTimeout, which ends
 * TIOSerial's read loops.
 */
namespace IODevice.IOSerial
{
    public enum eParity { None, Odd, Even, Mark, Space };

    public enum eStopBits { None, One, OnePointFive, Two };

    public interface ISerialPort
    {
        string PortName { get; set; }
        int BaudRate { get; set; }
        eParity Parity { get; set; }
        int DataBits { get; set; }
        eStopBits StopBits { get; set; }
        bool DtrEnable { get; set; }
        bool RtsEnable { get; set; }
        bool DiscardNull { get; set; }
        bool Connected { get; }
        uint ReadTimeout { get; set; }
        uint WriteTimeout { get; set; }

        bool Open();
        void Close();
        bool WaitForDSR(int iTimeout);
        bool WaitForDCD(int iTimeout);
        void Purge(bool bPurgeRX, bool bPurgeTX);
        uint Write(byte[] data, uint uiBytes);
        byte ReadByte();
        uint Read(ref byte[] data, uint uiBytes);
    }
}
