/*
 * The Modbus master for the FH950 sensor: the Garlavia calls plus the sensor's calibration file.
 */
using System.IO;
using Modbus.Garlavia.FH950.Sensor.Calibration;

namespace Modbus.Garlavia.FH950.Sensor
{
    /// <summary>
    /// Mains frequency the sensor filters out, register 40027.
    /// </summary>
    public enum eLineFrequency : ushort
    {
        Line50Hz = 0,
        Line60Hz = 1,
    }

    public class FH950SensorModbusMaster : ModbusGarlaviaMaster
    {
        public FH950SensorModbusMaster(IODevice.IIODevice device)
            : base(device)
        {
        }

        /// <summary>
        /// Reads and parses the calibration file; a file that does not parse gives BadResponse
        /// and a null calFile.
        /// </summary>
        public ModbusErrors.ModbusErrorCodes ReadCalibrationFile(ushort address, out FH950SensorCalFile calFile)
        {
            calFile = null;
            Stream stream = new MemoryStream();
            ModbusErrors.ModbusErrorCodes err = ReadFile(address, FileID.Calibration, false, ref stream, false);
            if (err != ModbusErrors.ModbusErrorCodes.NoError)
                return err;
            try
            {
                calFile = FH950SensorCalFile.Parse(((MemoryStream)stream).ToArray());
            }
            catch (InvalidDataException)
            {
                return Fail(ModbusErrors.ModbusErrorCodes.BadResponse);
            }
            return err;
        }
    }
}
