/*
 * Test helper: brings up the serial link stand-in (stubs/seriallink.sh) for one test and takes
 * it down again, and opens its peer end the way the sensor stand-in does.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FH950.Tests
{
    public sealed class SerialLink : IDisposable
    {
        public const string DefaultDevice = "/dev/ttyUSB0";
        public const string DefaultPeer = "/tmp/fh950-test-peer";

        private Process m_Socat;

        public string Device { get; private set; }
        public string Peer { get; private set; }

        public SerialLink(string device = DefaultDevice, string peer = DefaultPeer)
        {
            Device = device;
            Peer = peer;
            m_Socat = Process.Start(new ProcessStartInfo("sh", string.Format("{0} {1} {2}", Path.Combine(RepoRoot, "stubs", "seriallink.sh"), device, peer))
            {
                UseShellExecute = false
            });
            for (int i = 0; i < 100 && !(File.Exists(device) && File.Exists(peer)); i++)
                Thread.Sleep(50);
            Assert.True(File.Exists(device) && File.Exists(peer), "serial link did not come up");
        }

        public static string RepoRoot
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "README.md")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        /// <summary>
        /// The peer end as a 19200 8E1 serial port with a 2 s read timeout.
        /// </summary>
        public SerialPort OpenPeer()
        {
            SerialPort port = new SerialPort(Peer, 19200, Parity.Even, 8, StopBits.One);
            port.ReadTimeout = 2000;
            port.Open();
            return port;
        }

        /// <summary>
        /// Ends socat, which removes both link names.
        /// </summary>
        public void Dispose()
        {
            if (m_Socat == null)
                return;
            // SIGTERM, not Kill's SIGKILL, so that socat removes its links.
            Process.Start("kill", "-TERM " + m_Socat.Id).WaitForExit();
            m_Socat.WaitForExit(5000);
            m_Socat = null;
            for (int i = 0; i < 100 && File.Exists(Device); i++)
                Thread.Sleep(50);
        }
    }
}
