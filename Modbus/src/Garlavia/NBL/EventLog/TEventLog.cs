/*
 * Parses an instrument's event log file, a run of 16-byte records (format at the top of
 * ModbusGarlaviaMaster). A record whose checksum does not match is damaged: its offset is kept
 * and parsing goes on with the next record.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Modbus.Garlavia.NBL.EventLog
{
    /// <summary>
    /// Outcome of LoadFromStream. Only one value is returned, so a log that is both damaged and cut
    /// short reports PartialRecord.
    /// </summary>
    public enum eEventLogError
    {
        None,
        /// <summary>One or more records failed their checksum.</summary>
        DamagedRecords,
        /// <summary>The log ends in part of a record.</summary>
        PartialRecord,
        /// <summary>
        /// The stream gave fewer bytes than asked for, and nothing is parsed.
        /// </summary>
        ReadFailed,
    }

    /// <summary>
    /// One decoded record. The constructor turns the two raw data words into display text chosen by
    /// the record type, so callers get strings and not the raw numbers.
    /// </summary>
    public class EventLogRec
    {
        public const ushort Type_PowerUp = 1;
        public const ushort Type_ClockSet = 2;
        public const ushort Type_ProgramChanged = 3;
        public const ushort Type_SerialNumberWritten = 4;
        public const ushort Type_FirmwareUpdated = 5;
        public const ushort Type_EventLogErased = 6;

        internal EventLogRec(DateTime time, ushort recType, uint data1, uint data2)
        {
            Time = time;
            RecType = recType;
            switch (recType)
            {
                case Type_PowerUp:
                    RecTypeStr = "Power Up";
                    // Versions are stored x100, so a data1 of 123 shows as "App Version 1.23".
                    Data1 = string.Format("App Version {0:0.00}", data1 / 100f);
                    Data2 = string.Format("Boot Version {0:0.00}", data2 / 100f);
                    break;
                case Type_ClockSet:
                    RecTypeStr = "Clock Set";
                    // Both words are clock readings in seconds past ClockEpoch, shown in the
                    // current culture's date format.
                    Data1 = ModbusGarlaviaMaster.ClockEpoch.AddSeconds(data1).ToString();
                    Data2 = ModbusGarlaviaMaster.ClockEpoch.AddSeconds(data2).ToString();
                    break;
                case Type_ProgramChanged:
                    RecTypeStr = "Program Changed";
                    Data1 = string.Format("Register {0}", data1);
                    Data2 = string.Format("Value {0}", data2);
                    break;
                case Type_SerialNumberWritten:
                    RecTypeStr = "Serial Number Written";
                    // The serial number spans both words: data1 as eight hex digits and data2 as
                    // at least four. So 0x09500000 and 0x1234 read "095000001234", and Data2 stays
                    // empty.
                    Data1 = string.Format("{0:X8}{1:X4}", data1, data2);
                    Data2 = string.Empty;
                    break;
                case Type_FirmwareUpdated:
                    RecTypeStr = "Firmware Updated";
                    Data1 = string.Format("From {0:0.00}", data1 / 100f);
                    Data2 = string.Format("To {0:0.00}", data2 / 100f);
                    break;
                case Type_EventLogErased:
                    RecTypeStr = "Event Log Erased";
                    Data1 = string.Empty;
                    Data2 = string.Empty;
                    break;
                default:
                    RecTypeStr = "Unknown";
                    // An unrecognised type keeps its raw words as hex, so nothing is lost in
                    // display.
                    Data1 = data1.ToString("X8");
                    Data2 = data2.ToString("X8");
                    break;
            }
        }

        public DateTime Time { get; private set; }
        public ushort RecType { get; private set; }
        public string RecTypeStr { get; private set; }
        public string Data1 { get; private set; }
        public string Data2 { get; private set; }
    }

    /// <summary>
    /// Holds the good records and the offsets of the damaged ones from the last LoadFromStream.
    /// Both lists are filled only there and are read by index through GetRecord and GetErrorOffset.
    /// </summary>
    public class TEventLog
    {
        public const int RecordSize = 16;

        private readonly List<EventLogRec> m_Records = new List<EventLogRec>();
        private readonly List<long> m_ErrorOffsets = new List<long>();

        /// <summary>
        /// Parses length bytes from the stream's position, replacing what was loaded before.
        /// </summary>
        public eEventLogError LoadFromStream(Stream stream, long length)
        {
            // Both lists are emptied first, so a failed read leaves no records from an earlier
            // load.
            m_Records.Clear();
            m_ErrorOffsets.Clear();

            byte[] data = new byte[length];
            if (stream.Read(data, 0, data.Length) != length)
                return eEventLogError.ReadFailed;

            int offset = 0;
            // Only whole records are parsed. With a length of 40, the loop reads offsets 0 and 16
            // and stops with offset at 32.
            for (; offset + RecordSize <= length; offset += RecordSize)
            {
                // The last two bytes of a record hold the checksum of its first 14. On a mismatch
                // the record's offset is kept and the record is skipped, so later records still
                // parse.
                if (ModbusGarlaviaMaster.Checksum(data, offset, RecordSize - 2) != BitConverter.ToUInt16(data, offset + 14))
                {
                    m_ErrorOffsets.Add(offset);
                    continue;
                }
                // Layout: seconds past ClockEpoch in bytes 0–3, type in 4–5, data1 in 6–9 and
                // data2 in 10–13, all read in BitConverter's byte order.
                m_Records.Add(new EventLogRec(ModbusGarlaviaMaster.ClockEpoch.AddSeconds(BitConverter.ToUInt32(data, offset)),
                    BitConverter.ToUInt16(data, offset + 4), BitConverter.ToUInt32(data, offset + 6), BitConverter.ToUInt32(data, offset + 10)));
            }

            // Leftover bytes (8 in the 40-byte example) mean the log ends inside a record. This is
            // returned ahead of DamagedRecords.
            if (offset != length)
                return eEventLogError.PartialRecord;
            // An empty log (length 0) runs no loop and gives None.
            return m_ErrorOffsets.Count > 0 ? eEventLogError.DamagedRecords : eEventLogError.None;
        }

        /// <summary>
        /// The index-th good record, or null past the last one.
        /// </summary>
        public EventLogRec GetRecord(int index)
        {
            // Indexes count good records only, so they differ from record positions in the file
            // when any record was damaged.
            return index >= 0 && index < m_Records.Count ? m_Records[index] : null;
        }

        /// <summary>
        /// The file offset of the index-th damaged record, or -1 past the last one.
        /// </summary>
        public long GetErrorOffset(int index)
        {
            // Offsets are byte positions within the loaded data, each a multiple of 16.
            return index >= 0 && index < m_ErrorOffsets.Count ? m_ErrorOffsets[index] : -1;
        }
    }
}
