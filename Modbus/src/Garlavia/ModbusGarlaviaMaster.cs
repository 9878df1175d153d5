/*
 * The Modbus master for Garlavia instruments: on top of the register calls it runs program
 * sequences, moves files, and reads the serial number and the instrument clock. The protocol:
 *
 * - Registers (see Registers): serial number 40001-40003, application and boot code versions x100
 *   at 40004-40005, clock at 40006-40007, program sequence code and parameter at 40010-40011 and
 *   its result at 40012. 32-bit values take two registers, low word first.
 * - Serial number: 12 hex digits, each register holding two bytes, high byte first, so
 *   "0123456789AB" is 0x0123 0x4567 0x89AB.
 * - Clock: seconds since 2000-01-01 00:00:00, instrument local time.
 * - Program sequence: code and parameter are written together (function 16), which sets the
 *   result register to 0 (Result_Pending); the result register is then read until it is not 0 or
 *   the caller's timeout has passed. A sequence the instrument does not know is refused with
 *   exception 3. Codes: 0x0101 enables serial number writes (result 1 done, 2 not allowed) and
 *   0x0102 disables them again; 0x0201 erases the event log (parameter 1 starts, 2 asks; result 3
 *   while in progress, 1 when done).
 * - Files (FileID) move with Read/Write File Record (functions 20 and 21, reference type 6),
 *   file number = FileID. Record 0 is the header: two registers holding the file length in
 *   bytes. Data follows in records 1, 2, ... of 120 registers (240 bytes) each, the last one
 *   shorter and padded to whole registers. Writing the header starts a new file of that length
 *   (for AppFlash it erases the flash); the instrument acts on the file once its last byte is
 *   written (for AppFlash it checks the image and reboots).
 * - Event log file: 16-byte records, little endian: time (UInt32, clock seconds), record type
 *   (UInt16), two data words (UInt32 each) and a checksum (UInt16, the sum of the first 14
 *   bytes). Types: 1 power up (app, boot version), 2 clock set (old, new time), 3 program changed
 *   (register, value), 4 serial number written (its first four bytes, last two), 5 firmware
 *   updated (old, new version), 6 event log erased.
 * - FH950 calibration file, little endian: body format (UInt16), calibration time (UInt32, clock
 *   seconds), level calibration valid (byte), level gain terms 1-3 and offset terms 1-3 (Single
 *   each), velocity calibration valid (byte), velocity table size (UInt16), that many points of
 *   target fps and measured counts (Single each), and a checksum (UInt16, the sum of every byte
 *   before it).
 *
 * The trailing bool of the file, sequence and clock calls is debug: when true, every request and
 * answer of the call is written to System.Diagnostics.Trace as hex.
 */
using System;
using System.IO;

namespace Modbus.Garlavia
{
    public class ModbusGarlaviaMaster : ModbusMaster
    {
        /// <summary>
        /// Data bytes in each file record after the header.
        /// </summary>
        public const int FileRecordBytes = 240;

        /// <summary>
        /// First day of the instrument clock.
        /// </summary>
        public static readonly DateTime ClockEpoch = new DateTime(2000, 1, 1);

        /// <summary>
        /// The checksum of the event log and calibration files: the sum of count bytes from offset.
        /// </summary>
        internal static ushort Checksum(byte[] data, int offset, int count)
        {
            ushort sum = 0;
            for (int i = 0; i < count; i++)
                sum += data[offset + i];
            return sum;
        }

        private const byte FileReferenceType = 6;

        public event XferProgressEventHandler OnXferProgressEvent;

        public ModbusGarlaviaMaster(IODevice.IIODevice device)
            : base(device)
        {
        }

        #region Program Sequences

        public ModbusErrors.ModbusErrorCodes RunProgramSequence(ushort address, ushort code, ushort param, int timeout, out ushort result)
        {
            return RunProgramSequence(address, code, param, timeout, out result, false);
        }

        /// <summary>
        /// Runs the sequence and returns its result, or Result_Pending when the instrument gave
        /// none within timeout ms.
        /// </summary>
        public ModbusErrors.ModbusErrorCodes RunProgramSequence(ushort address, ushort code, ushort param, int timeout, out ushort result, bool debug)
        {
            result = ProgramSequenceCodes.Result_Pending;
            ModbusErrors.ModbusErrorCodes err = PresetMultipleRegisters(address, Registers.ProgramSequenceCode, 2, new ushort[] { code, param }, debug);
            int tickEnd = Environment.TickCount + timeout;
            ushort[] values = new ushort[1];
            while (err == ModbusErrors.ModbusErrorCodes.NoError)
            {
                err = ReadHoldingRegisters(address, Registers.ProgramSequenceResult, 1, ref values, debug);
                result = values[0];
                if (result != ProgramSequenceCodes.Result_Pending || Environment.TickCount - tickEnd >= 0)
                    break;
                System.Threading.Thread.Sleep(50);
            }
            return err;
        }

        #endregion

        #region Serial Number and Clock

        public ModbusErrors.ModbusErrorCodes ReadSerialNumber(ushort address, out string serialNumber)
        {
            serialNumber = string.Empty;
            ushort[] values = new ushort[Registers.SerialNumberRegisterCount];
            ModbusErrors.ModbusErrorCodes err = ReadHoldingRegisters(address, Registers.SerialNumber, Registers.SerialNumberRegisterCount, ref values);
            if (err == ModbusErrors.ModbusErrorCodes.NoError)
                serialNumber = string.Format("{0:X4}{1:X4}{2:X4}", values[0], values[1], values[2]);
            return err;
        }

        public ModbusErrors.ModbusErrorCodes ReadTime(ushort address, ushort register, bool debug, ref DateTime time)
        {
            ushort[] values = new ushort[2];
            ModbusErrors.ModbusErrorCodes err = ReadHoldingRegisters(address, register, 2, ref values, debug);
            if (err == ModbusErrors.ModbusErrorCodes.NoError)
                time = ClockEpoch.AddSeconds((uint)(values[0] | values[1] << 16));
            return err;
        }

        public ModbusErrors.ModbusErrorCodes WriteTime(ushort address, ushort register, bool debug, DateTime time)
        {
            if (time < ClockEpoch)
                return Count(ModbusErrors.ModbusErrorCodes._3_IllegalDataValue);
            uint seconds = (uint)(time - ClockEpoch).TotalSeconds;
            return PresetMultipleRegisters(address, register, 2, new ushort[] { (ushort)seconds, (ushort)(seconds >> 16) }, debug);
        }

        #endregion

        #region Files

        /// <summary>
        /// Reads the whole file into stream (a new MemoryStream when null), reporting InProgress
        /// with the bytes read so far after each record.
        /// </summary>
        public ModbusErrors.ModbusErrorCodes ReadFile(ushort address, FileID fileID, bool debug, ref Stream stream)
        {
            return ReadFile(address, fileID, debug, ref stream, true);
        }

        protected ModbusErrors.ModbusErrorCodes ReadFile(ushort address, FileID fileID, bool debug, ref Stream stream, bool reportProgress)
        {
            if (stream == null)
                stream = new MemoryStream();

            byte[] header;
            ModbusErrors.ModbusErrorCodes err = ReadFileRecord(address, fileID, 0, 2, debug, out header);
            if (err != ModbusErrors.ModbusErrorCodes.NoError)
                return err;
            ushort[] words = BytesToWords(header, 0, 2);
            uint length = (uint)(words[0] | words[1] << 16);

            uint done = 0;
            ushort record = 1;
            while (done < length)
            {
                int bytes = (int)Math.Min(FileRecordBytes, length - done);
                byte[] data;
                err = ReadFileRecord(address, fileID, record++, (ushort)((bytes + 1) / 2), debug, out data);
                if (err != ModbusErrors.ModbusErrorCodes.NoError)
                    return err;
                stream.Write(data, 0, bytes);
                done += (uint)bytes;
                if (reportProgress)
                    DoXferProgress(FileTransferState.InProgress, done, length);
            }
            return err;
        }

        /// <summary>
        /// Writes the stream from its start as the whole file: the header (SendingEraseFlash),
        /// then the data records (Writing with the bytes written so far), then XferSuccess or
        /// XferFailure.
        /// </summary>
        public ModbusErrors.ModbusErrorCodes WriteFile(ushort address, FileID fileID, bool debug, Stream stream)
        {
            byte[] content = new byte[stream.Length];
            stream.Seek(0, SeekOrigin.Begin);
            stream.Read(content, 0, content.Length);

            DoXferProgress(FileTransferState.SendingEraseFlash, 0, (ulong)content.Length);
            uint length = (uint)content.Length;
            ModbusErrors.ModbusErrorCodes err = WriteFileRecord(address, fileID, 0,
                WordsToBytes(new ushort[] { (ushort)length, (ushort)(length >> 16) }), debug);

            ushort record = 1;
            for (int done = 0; done < content.Length && err == ModbusErrors.ModbusErrorCodes.NoError; done += FileRecordBytes)
            {
                int bytes = Math.Min(FileRecordBytes, content.Length - done);
                byte[] data = new byte[(bytes + 1) / 2 * 2];
                Array.Copy(content, done, data, 0, bytes);
                err = WriteFileRecord(address, fileID, record++, data, debug);
                if (err == ModbusErrors.ModbusErrorCodes.NoError)
                    DoXferProgress(FileTransferState.Writing, (ulong)(done + bytes), (ulong)content.Length);
            }

            DoXferProgress(err == ModbusErrors.ModbusErrorCodes.NoError ? FileTransferState.XferSuccess : FileTransferState.XferFailure,
                (ulong)content.Length, (ulong)content.Length);
            return err;
        }

        /// <summary>
        /// One Read File Record request for one record; data holds its registers as bytes, high
        /// byte first.
        /// </summary>
        private ModbusErrors.ModbusErrorCodes ReadFileRecord(ushort address, FileID fileID, ushort record, ushort registers, bool debug, out byte[] data)
        {
            data = null;
            byte[] request = new byte[8];
            request[0] = 7;
            request[1] = FileReferenceType;
            WordsToBytes(new ushort[] { (ushort)fileID, record, registers }).CopyTo(request, 2);

            byte[] answer;
            ModbusErrors.ModbusErrorCodes err = Transact(address, FC_ReadFileRecord, request, debug, out answer);
            if (err != ModbusErrors.ModbusErrorCodes.NoError)
                return err;
            if (answer.Length != 3 + registers * 2 || answer[1] != 1 + registers * 2 || answer[2] != FileReferenceType)
                return Fail(ModbusErrors.ModbusErrorCodes._7_LengthIsWrong);

            data = new byte[registers * 2];
            Array.Copy(answer, 3, data, 0, data.Length);
            return err;
        }

        private ModbusErrors.ModbusErrorCodes WriteFileRecord(ushort address, FileID fileID, ushort record, byte[] data, bool debug)
        {
            byte[] request = new byte[8 + data.Length];
            request[0] = (byte)(7 + data.Length);
            request[1] = FileReferenceType;
            WordsToBytes(new ushort[] { (ushort)fileID, record, (ushort)(data.Length / 2) }).CopyTo(request, 2);
            data.CopyTo(request, 8);

            byte[] answer;
            ModbusErrors.ModbusErrorCodes err = Transact(address, FC_WriteFileRecord, request, debug, out answer);
            if (err == ModbusErrors.ModbusErrorCodes.NoError && answer.Length != request.Length)
                return Fail(ModbusErrors.ModbusErrorCodes._7_LengthIsWrong);
            return err;
        }

        private void DoXferProgress(FileTransferState state, ulong curBytes, ulong maxBytes)
        {
            if (OnXferProgressEvent != null)
                OnXferProgressEvent(this, state, curBytes, maxBytes);
        }

        #endregion
    }
}
