/*
 * Tests FH950SensorModbusMaster against a simulated sensor reached over a serial link. They cover
 * register reads and writes, the error codes and command counters, the serial number and clock
 * round trips, reading the calibration file, and rejecting damaged replies. Most tests share one
 * SensorStandIn, which the class fixture starts once for the class and disposes afterwards. Each
 * test opens its own FH950SensorModbusSerial with Connect and closes it when the using block ends.
 * The damaged-answer test builds its own link instead and plays the sensor by hand from a
 * background task.
 */
using System;
using System.IO.Ports;
using System.Threading.Tasks;
using Modbus;
using Modbus.Garlavia;
using Modbus.Garlavia.FH950.Sensor;
using Xunit;
using Codes = Modbus.ModbusErrors.ModbusErrorCodes;

namespace FH950.Tests.Modbus
{
    public class ModbusMasterTests : IClassFixture<SensorStandInFixture>
    {
        private readonly SensorStandIn m_Sensor;

        public ModbusMasterTests(SensorStandInFixture fixture)
        {
            m_Sensor = fixture.Sensor;
        }

        [Fact]
        public void ReadsAndWritesRegisters()
        {
            using (FH950SensorModbusSerial comm = m_Sensor.Connect())
            {
                FH950SensorModbusMaster master = comm.FH950SensorModbusMaster;
                // Writes two registers starting at 40027 and reads them back; xUnit compares the
                // two arrays element by element.
                Assert.Equal(Codes.NoError, master.PresetMultipleRegisters(SensorStandIn.Address, 40027, 2, new ushort[] { 0, 5 }));
                ushort[] values = null;
                Assert.Equal(Codes.NoError, master.ReadHoldingRegisters(SensorStandIn.Address, 40027, 2, ref values));
                Assert.Equal(new ushort[] { 0, 5 }, values);

                ushort version;
                Assert.Equal(Codes.NoError, master.ReadUInt16(SensorStandIn.Address, Registers.AppCodeVersion, out version));
                Assert.Equal(100, version);

                ushort result;
                // The register at 40049 accepts a write only while serial number writes are
                // enabled by this program sequence, and refuses one with a slave device failure
                // once they are disabled.
                Assert.Equal(Codes.NoError, master.RunProgramSequence(SensorStandIn.Address, ProgramSequenceCodes.EnableSerialNumberWrites.Code, 0, 1000, out result));
                Assert.Equal(ProgramSequenceCodes.EnableSerialNumberWrites.Result_Successful, result);
                Assert.Equal(Codes.NoError, master.WriteUInt8(SensorStandIn.Address, 40049, 1));
                byte coil;
                Assert.Equal(Codes.NoError, master.ReadUInt8(SensorStandIn.Address, 40049, out coil));
                Assert.Equal(1, coil);
                // The disable result is left unchecked; the refused write that follows shows that
                // it took effect.
                master.RunProgramSequence(SensorStandIn.Address, ProgramSequenceCodes.DisableSerialNumberWrites.Code, 0, 1000, out result);
                Assert.Equal(Codes._4_SlaveDeviceFailure, master.WriteUInt8(SensorStandIn.Address, 40049, 0));

                // Every earlier call returned NoError, so the one refused write is the only
                // failure counted on this connection's master.
                Assert.Equal(1u, master.FailedCommandCount);
            }
        }

        [Fact]
        public void FailuresAreReportedAndCounted()
        {
            using (FH950SensorModbusSerial comm = m_Sensor.Connect())
            {
                FH950SensorModbusMaster master = comm.FH950SensorModbusMaster;
                // Preallocated because the argument is passed by ref.
                ushort[] values = new ushort[1];
                Assert.Equal(Codes._2_IllegalDataAddress, master.ReadHoldingRegisters(SensorStandIn.Address, 40100, 1, ref values));
                Assert.Equal(Codes._3_IllegalDataValue, master.PresetMultipleRegisters(SensorStandIn.Address, 40027, 1, new ushort[] { 7 }));
                ushort result;
                Assert.Equal(Codes._3_IllegalDataValue, master.RunProgramSequence(SensorStandIn.Address, 0x7777, 0, 1000, out result));
                // Nothing answers address 12, so the call waits out the 500 ms ReadTimeout that
                // Connect sets.
                Assert.Equal(Codes.NoResponse, master.ReadHoldingRegisters(12, 40027, 1, ref values));
                comm.SerialClose();
                Assert.Equal(Codes.PortNotOpen, master.ReadHoldingRegisters(SensorStandIn.Address, 40027, 1, ref values));
                // All five calls count as both sent and failed, including the one refused locally
                // because the port was closed.
                Assert.Equal(5u, master.TotalCommandCount);
                Assert.Equal(5u, master.FailedCommandCount);
            }
        }

        [Fact]
        public void SerialNumberAndClockRoundTrip()
        {
            using (FH950SensorModbusSerial comm = m_Sensor.Connect())
            {
                FH950SensorModbusMaster master = comm.FH950SensorModbusMaster;
                ushort result;
                master.RunProgramSequence(SensorStandIn.Address, ProgramSequenceCodes.EnableSerialNumberWrites.Code, 0, 1000, out result);
                // ReadSerialNumber turns each register into four hex digits in order, so 0x0123,
                // 0x4567 and 0x89AB become "0123456789AB".
                Assert.Equal(Codes.NoError, master.PresetMultipleRegisters(SensorStandIn.Address, Registers.SerialNumber, 3, new ushort[] { 0x0123, 0x4567, 0x89AB }));
                string serial;
                Assert.Equal(Codes.NoError, master.ReadSerialNumber(SensorStandIn.Address, out serial));
                Assert.Equal("0123456789AB", serial);

                DateTime written = new DateTime(2031, 5, 6, 7, 8, 9);
                Assert.Equal(Codes.NoError, master.WriteTime(SensorStandIn.Address, Registers.ControllerTime, false, written));
                DateTime read = DateTime.MinValue;
                Assert.Equal(Codes.NoError, master.ReadTime(SensorStandIn.Address, Registers.ControllerTime, false, ref read));
                // The clock keeps running after the write, so the value read back may be up to two
                // seconds later.
                Assert.InRange((read - written).TotalSeconds, 0, 2);
            }
        }

        [Fact]
        public void ReadsTheCalibrationFile()
        {
            using (FH950SensorModbusSerial comm = m_Sensor.Connect())
            {
                // Inside namespace FH950.Tests.Modbus, a bare "Modbus" would bind to that
                // namespace, so global:: is needed to reach the library's namespace.
                global::Modbus.Garlavia.FH950.Sensor.Calibration.FH950SensorCalFile cal;
                Assert.Equal(Codes.NoError, comm.FH950SensorModbusMaster.ReadCalibrationFile(SensorStandIn.Address, out cal));
                Assert.Equal(1, cal.BodyFormat);
                Assert.Equal(new DateTime(2026, 6, 1, 9, 30, 0), cal.CalibrationTime);
                Assert.True(cal.LevelCalibrationValid);
                Assert.Equal(2.5e-3f, cal.LevelGainTerm2);
                Assert.Equal(-2.0e-3f, cal.LevelOffsetTerm2);
                Assert.Equal(5, cal.VelocityTable.Count);
                Assert.Equal(8f, cal.VelocityTable[4].Value);
                Assert.Equal(8002f, cal.VelocityTable[4].Counts);
            }
        }

        [Fact]
        public void RejectsDamagedAnswers()
        {
            // Uses its own device and peer names so that it does not collide with the fixture's
            // link on the default names, which stays up for the whole class.
            using (SerialLink link = new SerialLink("/dev/ttyUSB3", "/tmp/fh950-test-crc"))
            using (SerialPort peer = link.OpenPeer())
            using (FH950SensorModbusSerial comm = new FH950SensorModbusSerial())
            {
                comm.SerialPortName = link.Device;
                comm.SerialParity = global::IODevice.IOSerial.eParity.Even;
                comm.ReadTimeout = 500;
                Assert.True(comm.SerialOpen());
                // A bad CRC, then a damaged byte count (0xFE) that promises more than ever comes.
                byte[] badCrc = { 1, 3, 2, 0x12, 0x34, 0, 0 };
                // The CRC covers the first five bytes and is stored low byte first; flipping the
                // low bit of the high byte makes the check fail.
                ushort crc = ModbusMaster.Crc16(badCrc, 5);
                badCrc[5] = (byte)crc;
                badCrc[6] = (byte)((crc >> 8) ^ 0x01);
                Task answer = Task.Run(() =>
                {
                    // The second frame claims 0xFE data bytes but only two follow, so the master
                    // waits until its read timeout and reports NoResponse rather than a CRC error.
                    foreach (byte[] frame in new[] { badCrc, new byte[] { 1, 3, 0xFE, 0x12, 0x34 } })
                    {
                        // A read request is eight bytes: address, function, two start bytes, two
                        // count bytes and a two-byte CRC. Reading it first makes each reply follow
                        // its request, and the peer's 2 s timeout throws if no request arrives.
                        for (int i = 0; i < 8; i++)
                            peer.ReadByte();
                        peer.Write(frame, 0, frame.Length);
                    }
                });
                ushort value;
                Assert.Equal(Codes.CrcError, comm.FH950SensorModbusMaster.ReadUInt16(1, 40001, out value));
                Assert.Equal(Codes.NoResponse, comm.FH950SensorModbusMaster.ReadUInt16(1, 40001, out value));
                // Wait rethrows any exception from the peer task, such as a read timeout.
                answer.Wait();
            }
        }
    }

    public sealed class SensorStandInFixture : IDisposable
    {
        public SensorStandIn Sensor { get; private set; }

        public SensorStandInFixture()
        {
            Sensor = new SensorStandIn();
        }

        public void Dispose()
        {
            Sensor.Dispose();
        }
    }
}
