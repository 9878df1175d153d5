/*
 * Tests the sensor's file transfers and the two file parsers. The event log is read through
 * ReadFile and parsed with TEventLog, then erased by a program sequence that is polled until it
 * finishes. An application flash image is written with progress events, after which the sensor
 * reboots. Damaged event log and calibration bytes are also fed straight to the parsers. Each test
 * that needs a device starts its own SensorStandIn process instead of sharing a fixture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Modbus.Garlavia;
using Modbus.Garlavia.FH950.Sensor;
using Modbus.Garlavia.FH950.Sensor.Calibration;
using Modbus.Garlavia.NBL;
using Modbus.Garlavia.NBL.EventLog;
using Xunit;
using Codes = Modbus.ModbusErrors.ModbusErrorCodes;

namespace FH950.Tests.Modbus
{
    public class SensorFileTests
    {
        private static TEventLog ReadEventLog(FH950SensorModbusMaster master)
        {
            Stream stream = new MemoryStream();
            // The stream goes by ref, so the object parsed below is whatever ReadFile hands back.
            Assert.Equal(Codes.NoError, master.ReadFile(SensorStandIn.Address, FileID.EventLog, false, ref stream));
            TEventLog log = new TEventLog();
            // Writing leaves the position at the end, so the stream is rewound before it is
            // parsed.
            stream.Seek(0, SeekOrigin.Begin);
            Assert.Equal(eEventLogError.None, log.LoadFromStream(stream, stream.Length));
            return log;
        }

        private static List<string> RecordTypes(TEventLog log)
        {
            List<string> types = new List<string>();
            EventLogRec rec;
            // GetRecord returns null past the last record, which ends the loop.
            for (int i = 0; (rec = log.GetRecord(i)) != null; i++)
                types.Add(rec.RecTypeStr);
            return types;
        }

        [Fact]
        public void EventLogRecordsWhatHappensAndIsErasedBySequence()
        {
            using (SensorStandIn sensor = new SensorStandIn())
            using (FH950SensorModbusSerial comm = sensor.Connect())
            {
                FH950SensorModbusMaster master = comm.FH950SensorModbusMaster;
                master.WriteTime(SensorStandIn.Address, Registers.ControllerTime, false, new DateTime(2030, 1, 2, 3, 4, 5));
                master.PresetMultipleRegisters(SensorStandIn.Address, 40027, 2, new ushort[] { 0, 3 });
                List<ulong> progress = new List<ulong>();
                // Keeps only the in-progress byte counts. A single report of 64 is four 16-byte
                // records.
                master.OnXferProgressEvent += (s, state, cur, max) => { if (state == FileTransferState.InProgress) progress.Add(cur); };

                TEventLog log = ReadEventLog(master);
                Assert.Equal(new[] { "Power Up", "Clock Set", "Program Changed", "Program Changed" }, RecordTypes(log));
                Assert.Equal("Register 40028", log.GetRecord(3).Data1);
                Assert.Equal("Value 3", log.GetRecord(3).Data2);
                Assert.InRange((log.GetRecord(2).Time - new DateTime(2030, 1, 2, 3, 4, 5)).TotalSeconds, 0, 2);
                Assert.Equal(new ulong[] { 64 }, progress);

                ushort result;
                // Param_Start answers InProgress at once, and Param_GetStatus is then polled once
                // a second, at most ten times.
                Assert.Equal(Codes.NoError, master.RunProgramSequence(SensorStandIn.Address, NBLProgramSequenceCodes.EraseEventLog.Code, NBLProgramSequenceCodes.EraseEventLog.Param_Start, 1000, out result));
                Assert.Equal(NBLProgramSequenceCodes.EraseEventLog.Result_InProgress, result);
                int polls = 0;
                while (result == NBLProgramSequenceCodes.EraseEventLog.Result_InProgress && polls++ < 10)
                {
                    Thread.Sleep(1000);
                    master.RunProgramSequence(SensorStandIn.Address, NBLProgramSequenceCodes.EraseEventLog.Code, NBLProgramSequenceCodes.EraseEventLog.Param_GetStatus, 1000, out result);
                }
                Assert.Equal(NBLProgramSequenceCodes.EraseEventLog.Result_Successful, result);
                // The short-circuit leaves polls unincremented on the final check, so polls counts
                // the status requests: two to four, about as many seconds.
                Assert.InRange(polls, 2, 4);
                Assert.Equal(new[] { "Event Log Erased" }, RecordTypes(ReadEventLog(master)));
            }
        }

        [Fact]
        public void AppFlashWriteReportsProgressAndRebootsIntoTheImageVersion()
        {
            using (SensorStandIn sensor = new SensorStandIn())
            using (FH950SensorModbusSerial comm = sensor.Connect())
            {
                FH950SensorModbusMaster master = comm.FH950SensorModbusMaster;
                // Builds a 501-byte image: four ASCII bytes, a ushort 125 that becomes the
                // reported version after the reboot, and 495 padding bytes.
                MemoryStream image = new MemoryStream();
                image.Write(Encoding.ASCII.GetBytes("F950"), 0, 4);
                image.Write(BitConverter.GetBytes((ushort)125), 0, 2);
                image.Write(new byte[495], 0, 495);
                List<string> states = new List<string>();
                master.OnXferProgressEvent += (s, state, cur, max) => states.Add(state + " " + cur + "/" + max);

                Assert.Equal(Codes.NoError, master.WriteFile(SensorStandIn.Address, FileID.AppFlash, false, image));
                // Erase first at 0, then writing in 240-byte blocks: 240, 480, and 501 for the
                // last 21 bytes, then success.
                Assert.Equal(new[] { "SendingEraseFlash 0/501", "Writing 240/501", "Writing 480/501", "Writing 501/501", "XferSuccess 501/501" }, states);

                ushort version;
                Assert.Equal(Codes.NoResponse, master.ReadUInt16(SensorStandIn.Address, Registers.AppCodeVersion, out version));
                Thread.Sleep(5000);
                Assert.Equal(Codes.NoError, master.ReadUInt16(SensorStandIn.Address, Registers.AppCodeVersion, out version));
                Assert.Equal(125, version);

                states.Clear();
                // A 10-byte image is refused with a slave device failure, and the last progress
                // event reports failure with both counts at the stream length.
                Assert.Equal(Codes._4_SlaveDeviceFailure, master.WriteFile(SensorStandIn.Address, FileID.AppFlash, false, new MemoryStream(new byte[10])));
                Assert.Equal("XferFailure 10/10", states.Last());
            }
        }

        [Fact]
        public void EventLogParserSkipsDamagedRecords()
        {
            // Three 16-byte records and five trailing bytes that form a partial record. Each
            // record holds seconds as a uint at 0, a type ushort at 4, and at 14 a 16-bit sum of
            // its first 14 bytes.
            byte[] data = new byte[3 * TEventLog.RecordSize + 5];
            for (int r = 0; r < 3; r++)
            {
                BitConverter.GetBytes((uint)(3600 * r)).CopyTo(data, r * 16);
                BitConverter.GetBytes((ushort)(r + 1)).CopyTo(data, r * 16 + 4);
                ushort sum = 0;
                for (int i = 0; i < 14; i++)
                    sum += data[r * 16 + i];
                BitConverter.GetBytes(sum).CopyTo(data, r * 16 + 14);
            }
            // Damages record 1, so its sum no longer matches.
            data[16 + 7] ^= 0xFF;

            TEventLog log = new TEventLog();
            // The parser keeps records 0 and 2, drops the damaged one, and reports PartialRecord
            // for the trailing five bytes.
            Assert.Equal(eEventLogError.PartialRecord, log.LoadFromStream(new MemoryStream(data), data.Length));
            Assert.Equal(new[] { "Power Up", "Program Changed" }, RecordTypes(log));
            // Record 2 holds 7200 seconds, two hours past the parser's base time.
            Assert.Equal(new DateTime(2000, 1, 1, 2, 0, 0), log.GetRecord(1).Time);
            // Only one error offset is kept: byte 16, where the damaged record starts. Index 1
            // gives -1.
            Assert.Equal(16, log.GetErrorOffset(0));
            Assert.Equal(-1, log.GetErrorOffset(1));

            // With the length cut to 48 the partial bytes are excluded, so the damaged record
            // becomes the reported error; PartialRecord takes precedence when both occur.
            Assert.Equal(eEventLogError.DamagedRecords, log.LoadFromStream(new MemoryStream(data), 48));
        }

        [Fact]
        public void CalibrationParserRefusesDamagedFiles()
        {
            // A 36-byte header followed by one 8-byte table entry, with values set at offsets 32
            // and 42.
            byte[] file = new byte[36 + 8];
            BitConverter.GetBytes((ushort)1).CopyTo(file, 32);
            file[42] = 1;
            // Twenty bytes cannot hold the header.
            Assert.Throws<InvalidDataException>(() => FH950SensorCalFile.Parse(new byte[20]));
            Assert.Throws<InvalidDataException>(() => FH950SensorCalFile.Parse(new byte[36 + 16]));
            // The valid file with byte 7 changed to 5 is refused, so that one header byte alone
            // decides it.
            Assert.Throws<InvalidDataException>(() => FH950SensorCalFile.Parse(file.Select((b, i) => i == 7 ? (byte)5 : b).ToArray()));
            // The untouched file parses, with a table of one entry.
            Assert.Equal(1, FH950SensorCalFile.Parse(file).VelocityTable.Count);
        }
    }
}
