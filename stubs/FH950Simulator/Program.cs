/*
 * Stand-in for the FH950 sensor, a device these machines lack. It opens the peer end of the
 * serial link (stubs/seriallink.sh) at 19200 8E1 and answers Modbus RTU requests for its address
 * the way ModbusGarlaviaMaster's protocol describes, computing every answer from its state:
 * serial number, model, reversed coil and versions; a clock that runs on from the time written
 * to it; line frequency and median filter as written; the real-time block at 40027 with moving
 * measurements; program sequences; an event log that records what happens to it; a calibration
 * file; and an AppFlash file whose complete write, if it holds a valid image, makes it reboot
 * (silent for a few seconds) into the version the image carries. A firmware image is the tag
 * "F950" followed by the version x100 as a little-endian UInt16 and any further bytes.
 * Unknown registers and functions get exception answers; requests for another address, or with
 * a bad CRC, get none.
 *
 * Usage: FH950Simulator.exe [--port PATH] [--address N] [--locked]
 *   --port     peer end of the link (default /tmp/fh950-sensor)
 *   --address  Modbus address (default 247)
 *   --locked   the sensor refuses to enable serial number writes
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Text;

namespace FH950Simulator
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string port = "/tmp/fh950-sensor";
            byte address = 247;
            bool locked = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                    port = args[++i];
                else if (args[i] == "--address" && i + 1 < args.Length)
                    address = byte.Parse(args[++i]);
                else if (args[i] == "--locked")
                    locked = true;
                else
                {
                    Console.Error.WriteLine("Usage: FH950Simulator.exe [--port PATH] [--address N] [--locked]");
                    return 2;
                }
            }

            SerialPort serial = new SerialPort(port, 19200, Parity.Even, 8, StopBits.One);
            // A frame ends here only after 20 ms with no byte. The Modbus RTU standard ends a
            // frame after a silence of 3.5 character times, which is about 2 ms at 19200 baud with
            // 11-bit 8E1 characters. As a result, requests sent with shorter pauses between them
            // are joined into one frame in this stub.
            serial.ReadTimeout = 20;
            serial.Open();
            Console.WriteLine("FH950 sensor stand-in: address {0} on {1}{2}", address, port, locked ? " (serial number writes locked)" : "");
            new SimulatedSensor(address, locked).Serve(serial);
            return 0;
        }
    }

    public class SimulatedSensor
    {
        private const int RegBase = 40001;
        private const int RecordBytes = 240;
        private const ushort FileEventLog = 1, FileAppFlash = 2, FileCalibration = 3;
        private const ushort SeqEnableSerial = 0x0101, SeqDisableSerial = 0x0102, SeqEraseEventLog = 0x0201;
        private const ushort EvtPowerUp = 1, EvtClockSet = 2, EvtProgramChanged = 3, EvtSerialWritten = 4, EvtFirmwareUpdated = 5, EvtLogErased = 6;
        private static readonly DateTime Epoch = new DateTime(2000, 1, 1);

        private readonly byte m_Address;
        private readonly bool m_Locked;
        private readonly Stopwatch m_Uptime = Stopwatch.StartNew();
        private readonly Random m_Random = new Random();
        private readonly List<byte> m_EventLog = new List<byte>();
        private readonly byte[] m_CalFile;

        private byte[] m_Serial = { 0x09, 0x50, 0x00, 0x00, 0x12, 0x34 };
        private ushort m_Model = 1, m_ReversedCoil, m_AppVersion = 100, m_BootVersion = 100;
        private ushort m_LineFrequency = 1, m_MedianFilter;
        private DateTime m_ClockBase = DateTime.Now;
        private Stopwatch m_Clock = Stopwatch.StartNew();
        private bool m_SerialWritesEnabled;
        private ushort m_SequenceResult;
        private DateTime? m_EraseDone;
        private byte[] m_Flash;
        private DateTime m_RebootUntil = DateTime.MinValue;

        public SimulatedSensor(byte address, bool locked)
        {
            m_Address = address;
            m_Locked = locked;
            m_CalFile = MakeCalibrationFile();
            LogEvent(EvtPowerUp, m_AppVersion, m_BootVersion);
        }

        private uint ClockSeconds
        {
            get { return (uint)(m_ClockBase - Epoch + m_Clock.Elapsed).TotalSeconds; }
        }

        #region Serial Link

        /// <summary>
        /// Frames are the bytes that arrive without a gap of 20 ms; each good one for this
        /// address is answered.
        /// </summary>
        public void Serve(SerialPort serial)
        {
            List<byte> frame = new List<byte>();
            while (true)
            {
                try
                {
                    frame.Add((byte)serial.ReadByte());
                    continue;
                }
                catch (TimeoutException)
                {
                }
                if (frame.Count == 0)
                    continue;
                byte[] answer = Answer(frame.ToArray());
                frame.Clear();
                if (answer != null)
                    serial.Write(answer, 0, answer.Length);
            }
        }

        public byte[] Answer(byte[] frame)
        {
            if (m_EraseDone.HasValue && DateTime.Now >= m_EraseDone.Value)
            {
                m_EventLog.Clear();
                LogEvent(EvtLogErased, 0, 0);
                m_EraseDone = null;
            }
            // A request to broadcast address 0 is dropped here with no action and no answer. Under
            // the Modbus RTU standard, a slave carries out a broadcast write and only withholds
            // its reply.
            if (frame.Length < 4 || frame[0] != m_Address || DateTime.Now < m_RebootUntil)
                return null;
            if (Crc(frame, frame.Length - 2) != (frame[frame.Length - 2] | frame[frame.Length - 1] << 8))
                return null;

            byte function = frame[1];
            byte[] pdu = new byte[frame.Length - 4];
            Array.Copy(frame, 2, pdu, 0, pdu.Length);
            byte exception;
            byte[] data;
            switch (function)
            {
                case 3:
                    exception = ReadRegisters(pdu, out data);
                    break;
                case 6:
                    data = pdu;
                    exception = pdu.Length == 4 ? WriteRegisters(Word(pdu, 0), new[] { Word(pdu, 2) }) : (byte)3;
                    break;
                case 16:
                    data = pdu.Length >= 4 ? Sub(pdu, 0, 4) : null;
                    exception = pdu.Length >= 5 && pdu.Length == 5 + pdu[4] && pdu[4] == Word(pdu, 2) * 2
                        ? WriteRegisters(Word(pdu, 0), Words(pdu, 5, Word(pdu, 2))) : (byte)3;
                    break;
                case 20:
                    exception = ReadFileRecords(pdu, out data);
                    break;
                case 21:
                    data = pdu;
                    exception = WriteFileRecords(pdu);
                    break;
                default:
                    data = null;
                    exception = 1;
                    break;
            }

            List<byte> answer = new List<byte> { m_Address, exception == 0 ? function : (byte)(function | 0x80) };
            if (exception == 0)
                answer.AddRange(data);
            else
                answer.Add(exception);
            ushort crc = Crc(answer.ToArray(), answer.Count);
            answer.Add((byte)crc);
            answer.Add((byte)(crc >> 8));
            return answer.ToArray();
        }

        private static ushort Crc(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int b = 0; b < 8; b++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }

        private static ushort Word(byte[] data, int offset)
        {
            return (ushort)(data[offset] << 8 | data[offset + 1]);
        }

        private static ushort[] Words(byte[] data, int offset, int count)
        {
            ushort[] words = new ushort[count];
            for (int i = 0; i < count; i++)
                words[i] = Word(data, offset + i * 2);
            return words;
        }

        private static byte[] Sub(byte[] data, int offset, int count)
        {
            byte[] sub = new byte[count];
            Array.Copy(data, offset, sub, 0, count);
            return sub;
        }

        #endregion

        #region Registers

        private byte ReadRegisters(byte[] pdu, out byte[] data)
        {
            data = null;
            if (pdu.Length != 4 || Word(pdu, 2) < 1 || Word(pdu, 2) > 125)
                return 3;
            int start = RegBase + Word(pdu, 0), count = Word(pdu, 2);
            Dictionary<int, ushort> map = RegisterMap();
            List<byte> bytes = new List<byte> { (byte)(count * 2) };
            for (int reg = start; reg < start + count; reg++)
            {
                ushort value;
                if (!map.TryGetValue(reg, out value))
                    return 2;
                bytes.Add((byte)(value >> 8));
                bytes.Add((byte)value);
            }
            data = bytes.ToArray();
            return 0;
        }

        /// <summary>
        /// Every readable register with its value now.
        /// </summary>
        private Dictionary<int, ushort> RegisterMap()
        {
            Dictionary<int, ushort> map = new Dictionary<int, ushort>();
            for (int i = 0; i < 3; i++)
                map[40001 + i] = (ushort)(m_Serial[i * 2] << 8 | m_Serial[i * 2 + 1]);
            map[40004] = m_AppVersion;
            map[40005] = m_BootVersion;
            Put32(map, 40006, ClockSeconds);
            map[40010] = 0;
            map[40011] = 0;
            map[40012] = m_SequenceResult;
            map[40026] = m_Model;

            // The real-time block: 55 registers from 40027, values moving with time.
            double t = m_Uptime.Elapsed.TotalSeconds;
            double noise = m_Random.NextDouble() - 0.5;
            ushort velPlus = (ushort)(0x8000 + 0x1000 * Math.Sin(t / 3) + 16 * noise);
            ushort velMinus = (ushort)(0x8000 - 0x1000 * Math.Sin(t / 3) - 16 * noise);
            uint levelAdc24 = (uint)(0x400000 + 0x10000 * Math.Sin(t / 5) + 64 * noise);
            uint index = (uint)m_Uptime.ElapsedMilliseconds;
            map[40027] = m_LineFrequency;
            map[40028] = m_MedianFilter;
            map[40029] = 0;
            PutSingle(map, 40030, (float)(1.5 + 0.25 * Math.Sin(t / 5) + 0.01 * noise));
            PutSingle(map, 40032, (float)(2.0 + 0.5 * Math.Sin(t / 3) + 0.01 * noise));
            PutSingle(map, 40034, (float)(85 + 5 * Math.Sin(t / 7)));
            PutSingle(map, 40036, (float)(500 + 20 * Math.Sin(t / 7)));
            PutSingle(map, 40038, (float)(20 + 2 * Math.Sin(t / 60)));
            Put32(map, 40040, 0x20000000 | levelAdc24 << 5);
            map[40042] = velPlus;
            map[40043] = velMinus;
            Put32(map, 40044, (uint)(velPlus - velMinus));
            map[40046] = (ushort)(0x6000 + 0x100 * Math.Sin(t / 60));
            map[40047] = (ushort)(0x7F00 + 8 * noise);
            map[40048] = (ushort)(0x3F00 + 8 * noise);
            map[40049] = m_ReversedCoil;
            Put32(map, 40050, index);
            for (int i = 0; i < 15; i++)
                Put32(map, 40052 + i * 2, (uint)((velPlus - velMinus) * 16 + (int)(100 * Math.Sin((index + i) / 50.0))));
            return map;
        }

        private static void Put32(Dictionary<int, ushort> map, int reg, uint value)
        {
            map[reg] = (ushort)value;
            map[reg + 1] = (ushort)(value >> 16);
        }

        private static void PutSingle(Dictionary<int, ushort> map, int reg, float value)
        {
            Put32(map, reg, BitConverter.ToUInt32(BitConverter.GetBytes(value), 0));
        }

        private byte WriteRegisters(ushort address, ushort[] values)
        {
            int reg = RegBase + address;
            switch (reg)
            {
                case 40001:
                    if (values.Length != 3)
                        return 2;
                    if (!m_SerialWritesEnabled)
                        return 4;
                    for (int i = 0; i < 3; i++)
                    {
                        m_Serial[i * 2] = (byte)(values[i] >> 8);
                        m_Serial[i * 2 + 1] = (byte)values[i];
                    }
                    LogEvent(EvtSerialWritten, (uint)(values[0] << 16 | values[1]), values[2]);
                    return 0;
                case 40026:
                case 40049:
                    if (values.Length != 1)
                        return 2;
                    if (!m_SerialWritesEnabled)
                        return 4;
                    if (values[0] > 1)
                        return 3;
                    if (reg == 40026)
                        m_Model = values[0];
                    else
                        m_ReversedCoil = values[0];
                    return 0;
                case 40006:
                    if (values.Length != 2)
                        return 2;
                    uint old = ClockSeconds, now = (uint)(values[0] | values[1] << 16);
                    m_ClockBase = Epoch.AddSeconds(now);
                    m_Clock = Stopwatch.StartNew();
                    LogEvent(EvtClockSet, old, now);
                    return 0;
                case 40010:
                    return values.Length == 2 ? RunSequence(values[0], values[1]) : (byte)2;
                case 40027:
                case 40028:
                    if (values.Length > 40029 - reg)
                        return 2;
                    ushort freq = reg == 40027 ? values[0] : m_LineFrequency;
                    ushort median = reg == 40028 ? values[0] : (values.Length > 1 ? values[1] : m_MedianFilter);
                    if (freq > 1 || median > 15 || (median != 0 && (median < 3 || median % 2 == 0)))
                        return 3;
                    if (freq != m_LineFrequency)
                        LogEvent(EvtProgramChanged, 40027, freq);
                    if (median != m_MedianFilter)
                        LogEvent(EvtProgramChanged, 40028, median);
                    m_LineFrequency = freq;
                    m_MedianFilter = median;
                    return 0;
                default:
                    return 2;
            }
        }

        private byte RunSequence(ushort code, ushort param)
        {
            switch (code)
            {
                case SeqEnableSerial:
                    m_SerialWritesEnabled = !m_Locked;
                    m_SequenceResult = (ushort)(m_Locked ? 2 : 1);
                    return 0;
                case SeqDisableSerial:
                    m_SerialWritesEnabled = false;
                    m_SequenceResult = 1;
                    return 0;
                case SeqEraseEventLog:
                    if (param == 1 && !m_EraseDone.HasValue)
                        m_EraseDone = DateTime.Now.AddSeconds(3);
                    else if (param != 1 && param != 2)
                        return 3;
                    m_SequenceResult = (ushort)(m_EraseDone.HasValue ? 3 : 1);
                    return 0;
                default:
                    return 3;
            }
        }

        #endregion

        #region Files

        private byte[] FileContent(ushort file)
        {
            if (file == FileEventLog)
                return m_EventLog.ToArray();
            if (file == FileCalibration)
                return m_CalFile;
            return null;
        }

        private byte ReadFileRecords(byte[] pdu, out byte[] data)
        {
            data = null;
            if (pdu.Length < 8 || pdu[0] != pdu.Length - 1 || pdu[0] % 7 != 0)
                return 3;
            List<byte> answer = new List<byte> { 0 };
            for (int sub = 1; sub < pdu.Length; sub += 7)
            {
                byte[] content = FileContent(Word(pdu, sub + 1));
                int record = Word(pdu, sub + 3), count = Word(pdu, sub + 5);
                if (pdu[sub] != 6 || content == null)
                    return 2;
                byte[] bytes = new byte[count * 2];
                if (record == 0 && count == 2)
                {
                    bytes = new byte[] { (byte)(content.Length >> 8), (byte)content.Length, (byte)(content.Length >> 24), (byte)(content.Length >> 16) };
                }
                else
                {
                    int offset = (record - 1) * RecordBytes;
                    if (record == 0 || count * 2 > RecordBytes || offset + count * 2 > content.Length + 1)
                        return 2;
                    Array.Copy(content, offset, bytes, 0, Math.Min(count * 2, content.Length - offset));
                }
                answer.Add((byte)(bytes.Length + 1));
                answer.Add(6);
                answer.AddRange(bytes);
            }
            answer[0] = (byte)(answer.Count - 1);
            data = answer.ToArray();
            return 0;
        }

        private byte WriteFileRecords(byte[] pdu)
        {
            if (pdu.Length < 10 || pdu[0] != pdu.Length - 1)
                return 3;
            for (int sub = 1; sub < pdu.Length;)
            {
                int count = Word(pdu, sub + 5), record = Word(pdu, sub + 3);
                if (pdu[sub] != 6 || Word(pdu, sub + 1) != FileAppFlash)
                    return 2;
                if (sub + 7 + count * 2 > pdu.Length)
                    return 3;
                byte[] bytes = Sub(pdu, sub + 7, count * 2);
                sub += 7 + count * 2;
                if (record == 0)
                {
                    if (count != 2)
                        return 3;
                    m_Flash = new byte[bytes[0] << 8 | bytes[1] | bytes[2] << 24 | bytes[3] << 16];
                    continue;
                }
                int offset = (record - 1) * RecordBytes;
                if (m_Flash == null || count * 2 > RecordBytes || offset >= m_Flash.Length)
                    return 2;
                Array.Copy(bytes, 0, m_Flash, offset, Math.Min(bytes.Length, m_Flash.Length - offset));
                if (offset + bytes.Length >= m_Flash.Length)
                {
                    byte exception = Reboot(m_Flash);
                    m_Flash = null;
                    return exception;
                }
            }
            return 0;
        }

        /// <summary>
        /// Takes on a valid image's version after a reboot of five seconds; refuses others.
        /// </summary>
        private byte Reboot(byte[] image)
        {
            if (image.Length < 6 || Encoding.ASCII.GetString(image, 0, 4) != "F950")
                return 4;
            ushort version = BitConverter.ToUInt16(image, 4);
            LogEvent(EvtFirmwareUpdated, m_AppVersion, version);
            m_AppVersion = version;
            m_RebootUntil = DateTime.Now.AddSeconds(5);
            m_SerialWritesEnabled = false;
            LogEvent(EvtPowerUp, m_AppVersion, m_BootVersion);
            return 0;
        }

        private void LogEvent(ushort type, uint data1, uint data2)
        {
            byte[] rec = new byte[16];
            BitConverter.GetBytes(ClockSeconds).CopyTo(rec, 0);
            BitConverter.GetBytes(type).CopyTo(rec, 4);
            BitConverter.GetBytes(data1).CopyTo(rec, 6);
            BitConverter.GetBytes(data2).CopyTo(rec, 10);
            ushort sum = 0;
            for (int i = 0; i < 14; i++)
                sum += rec[i];
            BitConverter.GetBytes(sum).CopyTo(rec, 14);
            m_EventLog.AddRange(rec);
        }

        private static byte[] MakeCalibrationFile()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write((ushort)1);
            w.Write((uint)(new DateTime(2026, 6, 1, 9, 30, 0) - Epoch).TotalSeconds);
            w.Write((byte)1);
            foreach (float term in new[] { 1.0f, 2.5e-3f, -1.2e-6f, 1.0e-2f, -2.0e-3f, 0.0f })
                w.Write(term);
            w.Write((byte)1);
            float[,] table = { { 0f, 0f }, { 1f, 1000.5f }, { 2f, 2001.25f }, { 4f, 3998.75f }, { 8f, 8002f } };
            w.Write((ushort)table.GetLength(0));
            for (int i = 0; i < table.GetLength(0); i++)
            {
                w.Write(table[i, 0]);
                w.Write(table[i, 1]);
            }
            w.Flush();
            byte[] body = ms.ToArray();
            ushort sum = 0;
            foreach (byte b in body)
                sum += b;
            w.Write(sum);
            w.Flush();
            return ms.ToArray();
        }

        #endregion
    }
}
