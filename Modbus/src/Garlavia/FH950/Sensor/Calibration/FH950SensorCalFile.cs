/*
 * The FH950 sensor's calibration file (format at the top of ModbusGarlaviaMaster): level and
 * velocity calibration, with a checksum over the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Modbus.Garlavia.FH950.Sensor.Calibration
{
    public class FH950CalPoint
    {
        public FH950CalPoint(float value, float counts)
        {
            Value = value;
            Counts = counts;
        }

        /// <summary>Target velocity, fps.</summary>
        public float Value { get; private set; }

        /// <summary>Counts measured at that velocity.</summary>
        public float Counts { get; private set; }
    }

    public class FH950SensorCalFile
    {
        private const int FixedSize = 34;

        public ushort BodyFormat { get; private set; }
        public DateTime CalibrationTime { get; private set; }
        public bool LevelCalibrationValid { get; private set; }
        public float LevelGainTerm1 { get; private set; }
        public float LevelGainTerm2 { get; private set; }
        public float LevelGainTerm3 { get; private set; }
        public float LevelOffsetTerm1 { get; private set; }
        public float LevelOffsetTerm2 { get; private set; }
        public float LevelOffsetTerm3 { get; private set; }
        public bool VelocityCalibrationValid { get; private set; }
        public List<FH950CalPoint> VelocityTable { get; private set; }

        /// <summary>
        /// Parses a whole calibration file; throws InvalidDataException when its length or
        /// checksum is wrong.
        /// </summary>
        public static FH950SensorCalFile Parse(byte[] data)
        {
            if (data.Length < FixedSize + 2)
                throw new InvalidDataException("Calibration file too short");
            int points = BitConverter.ToUInt16(data, 32);
            if (data.Length != FixedSize + points * 8 + 2)
                throw new InvalidDataException("Calibration file length does not match its table");
            if (ModbusGarlaviaMaster.Checksum(data, 0, data.Length - 2) != BitConverter.ToUInt16(data, data.Length - 2))
                throw new InvalidDataException("Calibration file checksum error");

            FH950SensorCalFile cal = new FH950SensorCalFile();
            cal.BodyFormat = BitConverter.ToUInt16(data, 0);
            cal.CalibrationTime = ModbusGarlaviaMaster.ClockEpoch.AddSeconds(BitConverter.ToUInt32(data, 2));
            cal.LevelCalibrationValid = data[6] != 0;
            cal.LevelGainTerm1 = BitConverter.ToSingle(data, 7);
            cal.LevelGainTerm2 = BitConverter.ToSingle(data, 11);
            cal.LevelGainTerm3 = BitConverter.ToSingle(data, 15);
            cal.LevelOffsetTerm1 = BitConverter.ToSingle(data, 19);
            cal.LevelOffsetTerm2 = BitConverter.ToSingle(data, 23);
            cal.LevelOffsetTerm3 = BitConverter.ToSingle(data, 27);
            cal.VelocityCalibrationValid = data[31] != 0;
            cal.VelocityTable = new List<FH950CalPoint>();
            for (int i = 0; i < points; i++)
                cal.VelocityTable.Add(new FH950CalPoint(BitConverter.ToSingle(data, FixedSize + i * 8), BitConverter.ToSingle(data, FixedSize + i * 8 + 4)));
            return cal;
        }
    }
}
