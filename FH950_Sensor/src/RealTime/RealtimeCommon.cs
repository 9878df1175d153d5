/*
 * Defines the register window and data layout for FH950 real-time data: start and end registers, a
 * register count, a class for one decoded sample stamped with a PC time, and an index table of 18
 * real-time items.
 */
using System;
using Modbus.Garlavia.FH950.Sensor;

namespace FH950_Sensor.RealTime
{
    /* FH950 Real-time data definitions */

    public static class RealtimeCommon
    {
        /// <summary>
        /// Register numbers use the Modbus 4xxxx holding-register form.
        /// </summary>
        public const ushort StartRegister = 40027;
        public const ushort EndRegister = 40080;
        public const ushort NumRegisters = 55;

        public class FH950RealTimeData
        {
            public DateTime PCTime;

            public eLineFrequency LineFrequency;
            public UInt16 MedianFilterSize;
            public UInt16 StatusField;
            public Single CalibratedLevel;
            public Single CalibratedVelocity;
            public Single ConductivityPct;
            public Single ConductivityValue;
            public Single Temperature;
            public UInt32 LevelADC32;
            public UInt16 VelocityPlusADC;
            public UInt16 VelocityMinusADC;
            public Int32 VelocitySumADC;
            public UInt16 TemperatureADC;
            public UInt16 MagnetCheckADC;
            public UInt16 LevelCheckADC;
            public UInt32 LevelADC24;
            public UInt32 MeasurementIndex;
            /// <summary>
            /// Each instance allocates its own 15-element array, so samples never share velocity
            /// sums.
            /// </summary>
            public Int32[] VelocitySum = new Int32[15];
            public Single LevelVoltage;
            public UInt32 TotalCommandCount;
            public UInt32 FailedCommandCount;
            public Boolean SensorDataValid;
        };

        /// <summary>
        /// Indices run from 0 to 17, so RT_DataCount is the last index plus one, and a new item
        /// needs both a new index and a larger count. The index order differs from the field order
        /// of FH950RealTimeData, so neither order can be derived from the other.
        /// </summary>
        public const short RT_DataCount = 18; // FH950 RT Data Registers
        public const short RT_PCTime = 0;
        public const short RT_MedianFilterSize = 1;
        public const short RT_CalibratedLevel = 2;
        public const short RT_LevelCheckADC = 3;
        public const short RT_CalibratedVelocity = 4;
        public const short RT_MagnetCheckADC = 5;
        public const short RT_ConductivityPct = 6;
        public const short RT_ConductivityVal = 7;
        public const short RT_Temperature = 8;
        public const short RT_LevelADC32 = 9;
        public const short RT_LevelADC24 = 10;
        public const short RT_LevelVolts = 11;
        public const short RT_VelocityPlusADC = 12;
        public const short RT_VelocityMinusADC = 13;
        public const short RT_VelocitySumADC = 14;
        public const short RT_TemperatureADC = 15;
        public const short RT_LineFrequency = 16;
        public const short RT_StatusField = 17;

    }
}
