/*
 * The byte and text device that TIOSerial and TIOTCPSocket both are: open state, timeouts, byte
 * counters, writes and the three kinds of read (fixed count, everything queued, up to a
 * delimiter). Every transfer is also reported through the two comm events, with the byte count
 * and the data as hex (byte calls) or text (string calls).
 */
using System;

namespace IODevice
{
    /// <summary>
    /// Raised for every transfer: bytes is the count moved, data the bytes as hex pairs or the
    /// text read.
    /// </summary>
    public delegate void CommEventHandler(object sender, int bytes, string data);

    public interface IIODevice
    {
        event CommEventHandler OnCommReceiveEvent;
        event CommEventHandler OnCommTransmitEvent;

        Boolean Connected { get; }
        UInt32 ReadTimeout { get; set; }
        UInt32 WriteTimeout { get; set; }
        UInt32 BytesRX { get; set; }
        UInt32 BytesTX { get; set; }

        void Purge(bool bPurgeRX, bool bPurgeTX);
        UInt32 Write(byte[] data, UInt32 uiBytes);
        UInt32 Write(String data, UInt32 uiBytes);
        byte[] ReadAllBytes();
        string ReadAllText();
        UInt32 Read(ref byte[] data, UInt32 uiBytes);
        UInt32 Read(out String data, UInt32 uiBytes);
        UInt32 ReadDelim(out String data, Char delim);
        UInt32 ReadDelim(out byte[] data, byte delim);
    }
}
