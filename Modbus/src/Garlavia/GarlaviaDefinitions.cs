/*
 * The register numbers, program sequences and files that every Garlavia instrument shares; the
 * protocol that uses them is described at the top of ModbusGarlaviaMaster.
 */
using System;

namespace Modbus.Garlavia
{
    public static class Registers
    {
        /// <summary>Serial number: 12 hex digits, two per byte, high byte first.</summary>
        public const ushort SerialNumber = 40001;
        public const ushort SerialNumberRegisterCount = 3;
        /// <summary>Application code version x100, then boot code version x100.</summary>
        public const ushort AppCodeVersion = 40004;
        /// <summary>Instrument clock: seconds since 2000-01-01 00:00:00, two registers.</summary>
        public const ushort ControllerTime = 40006;
        /// <summary>Program sequence code, then its parameter.</summary>
        public const ushort ProgramSequenceCode = 40010;
        /// <summary>Program sequence result; 0 until the sequence has one.</summary>
        public const ushort ProgramSequenceResult = 40012;
    }

    public static class ProgramSequenceCodes
    {
        /// <summary>The result register while a sequence has no result yet.</summary>
        public const ushort Result_Pending = 0;

        public static class EnableSerialNumberWrites
        {
            public const ushort Code = 0x0101;
            public const ushort Result_Successful = 1;
            public const ushort Result_SerialNumberWritesNotAllowed = 2;
        }

        public static class DisableSerialNumberWrites
        {
            public const ushort Code = 0x0102;
        }
    }

    public enum FileID : ushort
    {
        EventLog = 1,
        AppFlash = 2,
        Calibration = 3,
    }

    public enum FileTransferState
    {
        InProgress,
        Writing,
        SendingEraseFlash,
        XferSuccess,
        XferFailure,
    }

    public delegate void XferProgressEventHandler(object sender, FileTransferState XferState, UInt64 curBytes, UInt64 maxBytes);
}
