/*
 * The FH950 sensor's serial link: a TIOSerial that owns the Modbus master talking through it.
 */
using System.Linq;
using IODevice.IOSerial;

namespace Modbus.Garlavia.FH950.Sensor
{
    public class FH950SensorModbusSerial : TIOSerial
    {
        public FH950SensorModbusSerial()
        {
            FH950SensorModbusMaster = new FH950SensorModbusMaster(this);
        }

        public FH950SensorModbusMaster FH950SensorModbusMaster { get; private set; }

        /// <summary>
        /// The names of the ports in PortList, in its order.
        /// </summary>
        public string[] GetPortNameList()
        {
            return PortList.Select(p => p.PortName).ToArray();
        }
    }
}
