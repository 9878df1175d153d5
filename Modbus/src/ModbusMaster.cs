/*
 * A Modbus RTU master on any IIODevice. Each call builds one request frame (slave address,
 * function, data, CRC-16 low byte first), purges the receive side, writes the frame and reads the
 * answer by the length its header announces. The answer is checked for slave address, function
 * and CRC; an exception answer (function | 0x80) gives its exception code. Holding registers are
 * named by their 4xxxx numbers: 40001 is register address 0 on the wire. Every call counts in
 * TotalCommandCount, and every call that does not end in NoError in FailedCommandCount too.
 */
using System;
using System.Diagnostics;
using System.Text;
using IODevice;

namespace Modbus
{
    public class ModbusMaster
    {
        #region Constants

        protected const byte FC_ReadHoldingRegisters = 3;
        protected const byte FC_WriteSingleRegister = 6;
        protected const byte FC_WriteMultipleRegisters = 16;
        protected const byte FC_ReadFileRecord = 20;
        protected const byte FC_WriteFileRecord = 21;

        /// <summary>
        /// The register number of holding register address 0.
        /// </summary>
        public const ushort HoldingRegisterBase = 40001;

        /// <summary>
        /// Most registers one read may ask for (a 256-byte RTU frame).
        /// </summary>
        public const ushort MaxReadRegisters = 125;

        #endregion

        private readonly IIODevice m_Device;

        public ModbusMaster(IIODevice device)
        {
            m_Device = device;
        }

        /// <summary>
        /// Calls made since the last reset; callers may set both counters, e.g. to 0.
        /// </summary>
        public UInt32 TotalCommandCount { get; set; }

        public UInt32 FailedCommandCount { get; set; }

        #region Register Access

        /// <summary>
        /// Reads count holding registers from register on. values is replaced by an array of
        /// count values when it is null or of another length.
        /// </summary>
        public ModbusErrors.ModbusErrorCodes ReadHoldingRegisters(ushort address, ushort register, ushort count, ref ushort[] values)
        {
            return ReadHoldingRegisters(address, register, count, ref values, false);
        }

        protected ModbusErrors.ModbusErrorCodes ReadHoldingRegisters(ushort address, ushort register, ushort count, ref ushort[] values, bool debug)
        {
            if (count < 1 || count > MaxReadRegisters || register < HoldingRegisterBase)
                return Count(ModbusErrors.ModbusErrorCodes._3_IllegalDataValue);

            byte[] answer;
            ModbusErrors.ModbusErrorCodes err = Transact(address, FC_ReadHoldingRegisters,
                WordsToBytes(new ushort[] { (ushort)(register - HoldingRegisterBase), count }), debug, out answer);
            if (err != ModbusErrors.ModbusErrorCodes.NoError)
                return err;
            if (answer[0] != count * 2)
                return Fail(ModbusErrors.ModbusErrorCodes._7_LengthIsWrong);

            if (values == null || values.Length != count)
                values = new ushort[count];
            Array.Copy(BytesToWords(answer, 1, count), values, count);
            return err;
        }

        /// <summary>
        /// Writes count registers from register on with function 16.
        /// </summary>
        public ModbusErrors.ModbusErrorCodes PresetMultipleRegisters(ushort address, ushort register, ushort count, ushort[] values)
        {
            return PresetMultipleRegisters(address, register, count, values, false);
        }

        protected ModbusErrors.ModbusErrorCodes PresetMultipleRegisters(ushort address, ushort register, ushort count, ushort[] values, bool debug)
        {
            if (count < 1 || count > 123 || values == null || values.Length < count || register < HoldingRegisterBase)
                return Count(ModbusErrors.ModbusErrorCodes._3_IllegalDataValue);

            byte[] data = new byte[5 + count * 2];
            WordsToBytes(new ushort[] { (ushort)(register - HoldingRegisterBase), count }).CopyTo(data, 0);
            data[4] = (byte)(count * 2);
            ushort[] words = new ushort[count];
            Array.Copy(values, words, count);
            WordsToBytes(words).CopyTo(data, 5);

            byte[] answer;
            ModbusErrors.ModbusErrorCodes err = Transact(address, FC_WriteMultipleRegisters, data, debug, out answer);
            if (err == ModbusErrors.ModbusErrorCodes.NoError && !SameBytes(answer, data, 4))
                return Fail(ModbusErrors.ModbusErrorCodes.BadResponse);
            return err;
        }

        public ModbusErrors.ModbusErrorCodes ReadUInt16(ushort address, ushort register, out ushort value)
        {
            ushort[] values = new ushort[1];
            ModbusErrors.ModbusErrorCodes err = ReadHoldingRegisters(address, register, 1, ref values);
            value = values[0];
            return err;
        }

        /// <summary>
        /// A byte held in the low half of one register.
        /// </summary>
        public ModbusErrors.ModbusErrorCodes ReadUInt8(ushort address, ushort register, out byte value)
        {
            ushort word;
            ModbusErrors.ModbusErrorCodes err = ReadUInt16(address, register, out word);
            value = (byte)(word & 0xFF);
            return err;
        }

        /// <summary>
        /// Writes one register (function 6) with the byte as its value.
        /// </summary>
        public ModbusErrors.ModbusErrorCodes WriteUInt8(ushort address, ushort register, byte value)
        {
            if (register < HoldingRegisterBase)
                return Count(ModbusErrors.ModbusErrorCodes._3_IllegalDataValue);

            byte[] data = WordsToBytes(new ushort[] { (ushort)(register - HoldingRegisterBase), value });
            byte[] answer;
            ModbusErrors.ModbusErrorCodes err = Transact(address, FC_WriteSingleRegister, data, false, out answer);
            if (err == ModbusErrors.ModbusErrorCodes.NoError && !SameBytes(answer, data, 4))
                return Fail(ModbusErrors.ModbusErrorCodes.BadResponse);
            return err;
        }

        #endregion

        #region Framing

        /// <summary>
        /// Sends function and data to the slave and returns the answer's data (what follows the
        /// function code, CRC removed). With debug, both frames are written to Trace as hex.
        /// </summary>
        protected ModbusErrors.ModbusErrorCodes Transact(ushort address, byte function, byte[] data, bool debug, out byte[] answer)
        {
            answer = null;
            TotalCommandCount++;
            if (!m_Device.Connected)
                return Fail(ModbusErrors.ModbusErrorCodes.PortNotOpen);

            byte[] request = new byte[data.Length + 4];
            request[0] = (byte)address;
            request[1] = function;
            data.CopyTo(request, 2);
            AppendCrc(request);
            if (debug)
                Trace.WriteLine("Modbus TX " + ToHex(request, request.Length));

            m_Device.Purge(true, false);
            if (m_Device.Write(request, (uint)request.Length) != request.Length)
                return Fail(ModbusErrors.ModbusErrorCodes.PortNotOpen);

            // Address, function and the third byte tell how long the rest is: an exception code
            // and the CRC, a byte count and that many bytes, or a fixed four-byte echo. The longest
            // is a byte count of 255: five bytes around it.
            byte[] frame = new byte[5 + 255];
            uint got = m_Device.Read(ref frame, 3);
            int length;
            if (got == 3 && (frame[1] & 0x80) != 0)
                length = 5;
            else if (got == 3 && (frame[1] == FC_ReadHoldingRegisters || frame[1] == FC_ReadFileRecord || frame[1] == FC_WriteFileRecord))
                length = 5 + frame[2];
            else
                length = 8;
            if (got == 3)
            {
                byte[] rest = new byte[length - 3];
                got += m_Device.Read(ref rest, (uint)rest.Length);
                Array.Copy(rest, 0, frame, 3, rest.Length);
            }
            if (debug)
                Trace.WriteLine("Modbus RX " + ToHex(frame, (int)got));

            if (got < length)
                return Fail(ModbusErrors.ModbusErrorCodes.NoResponse);
            if (Crc16(frame, length - 2) != (ushort)(frame[length - 2] | frame[length - 1] << 8))
                return Fail(ModbusErrors.ModbusErrorCodes.CrcError);
            if (frame[0] != (byte)address || (frame[1] & 0x7F) != function)
                return Fail(ModbusErrors.ModbusErrorCodes.BadResponse);
            if ((frame[1] & 0x80) != 0)
            {
                return Fail(frame[2] >= 1 && frame[2] <= 6 ? (ModbusErrors.ModbusErrorCodes)frame[2] : ModbusErrors.ModbusErrorCodes.UnknownErrorCode);
            }

            answer = new byte[length - 4];
            Array.Copy(frame, 2, answer, 0, answer.Length);
            return ModbusErrors.ModbusErrorCodes.NoError;
        }

        /// <summary>
        /// Counts a failure and passes its code on.
        /// </summary>
        protected ModbusErrors.ModbusErrorCodes Fail(ModbusErrors.ModbusErrorCodes code)
        {
            FailedCommandCount++;
            return code;
        }

        /// <summary>
        /// Counts a call refused before anything was sent.
        /// </summary>
        protected ModbusErrors.ModbusErrorCodes Count(ModbusErrors.ModbusErrorCodes code)
        {
            TotalCommandCount++;
            return Fail(code);
        }

        /// <summary>
        /// Modbus CRC-16 (polynomial 0xA001 reflected, start 0xFFFF) of the first length bytes.
        /// </summary>
        public static ushort Crc16(byte[] frame, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= frame[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }

        private static void AppendCrc(byte[] frame)
        {
            ushort crc = Crc16(frame, frame.Length - 2);
            frame[frame.Length - 2] = (byte)crc;
            frame[frame.Length - 1] = (byte)(crc >> 8);
        }

        /// <summary>
        /// Registers go on the wire high byte first.
        /// </summary>
        protected static byte[] WordsToBytes(ushort[] words)
        {
            byte[] bytes = new byte[words.Length * 2];
            for (int i = 0; i < words.Length; i++)
            {
                bytes[i * 2] = (byte)(words[i] >> 8);
                bytes[i * 2 + 1] = (byte)words[i];
            }
            return bytes;
        }

        protected static ushort[] BytesToWords(byte[] bytes, int offset, int count)
        {
            ushort[] words = new ushort[count];
            for (int i = 0; i < count; i++)
                words[i] = (ushort)(bytes[offset + i * 2] << 8 | bytes[offset + i * 2 + 1]);
            return words;
        }

        private static bool SameBytes(byte[] a, byte[] b, int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (a[i] != b[i])
                    return false;
            }
            return true;
        }

        private static string ToHex(byte[] bytes, int count)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < count; i++)
                sb.Append(bytes[i].ToString("X2"));
            return sb.ToString();
        }

        #endregion
    }
}
