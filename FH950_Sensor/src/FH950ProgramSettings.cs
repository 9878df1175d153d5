/*
 * Holds the line frequency and median filter size settings, which default to 50 Hz and a filter
 * size of zero.
 */
using Modbus.Garlavia.FH950.Sensor;

namespace FH950_Sensor
{
    public class FH950ProgramSettings
    {
        public FH950ProgramSettings()
        {
            LineFrequency = eLineFrequency.Line50Hz;
            MedianFilterSize = 0;
        }

        public eLineFrequency LineFrequency { get; set; }
        public byte MedianFilterSize { get; set; }
    }
}
