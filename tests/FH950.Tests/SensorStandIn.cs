/*
 * Test helper: the serial link with the sensor stand-in (stubs/FH950Simulator) answering on its
 * peer end, and a FH950SensorModbusSerial opened on the device end at 19200 8E1.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using IODevice.IOSerial;
using Modbus.Garlavia.FH950.Sensor;

namespace FH950.Tests
{
    public sealed class SensorStandIn : IDisposable
    {
        public const byte Address = 247;

        private readonly SerialLink m_Link;
        private Process m_Sensor;

        public SensorStandIn()
            : this(string.Empty)
        {
        }

        public SensorStandIn(string options)
        {
            m_Link = new SerialLink();
            string exe = Path.Combine(SerialLink.RepoRoot, "stubs", "FH950Simulator", "bin", "Debug", "net48", "FH950Simulator.exe");
            if (!File.Exists(exe))
                exe = exe.Replace(Path.DirectorySeparatorChar + "Debug" + Path.DirectorySeparatorChar, Path.DirectorySeparatorChar + "Release" + Path.DirectorySeparatorChar);
            m_Sensor = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" --port {1} --address {2} {3}", exe, m_Link.Peer, Address, options))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            m_Sensor.StandardOutput.ReadLine();
        }

        public string Device
        {
            get { return m_Link.Device; }
        }

        /// <summary>
        /// A new serial link object opened on the device end, the way ConnectDlg opens it.
        /// </summary>
        public FH950SensorModbusSerial Connect()
        {
            FH950SensorModbusSerial comm = new FH950SensorModbusSerial();
            comm.SerialPortName = m_Link.Device;
            comm.SerialParity = eParity.Even;
            comm.ReadTimeout = 500;
            if (!comm.SerialOpen())
                throw new InvalidOperationException("could not open " + m_Link.Device);
            return comm;
        }

        public void Dispose()
        {
            if (m_Sensor != null && !m_Sensor.HasExited)
                m_Sensor.Kill();
            m_Sensor = null;
            m_Link.Dispose();
        }
    }
}
