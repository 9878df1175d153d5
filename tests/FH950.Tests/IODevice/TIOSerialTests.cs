/*
 * Tests TIOSerial and DotNetSerialPort against a SerialLink, a linked device pair whose peer end
 * is opened as a SerialPort to act as the other side. They cover byte and text transfers with
 * their transmit and receive events and byte counters, and read timeouts. They also cover
 * port-list updates as links come and go, and refusal to open an unlisted port.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IODevice.IOSerial;
using IODevice.IOSerial.DotNetSerial;
using IODevice.IOSerial.VPortMonitor;
using Xunit;

namespace FH950.Tests.IODevice
{
    public class TIOSerialTests
    {
        /// <summary>
        /// Even parity and a 300 ms read timeout. The open is asserted so callers always get a
        /// connected port.
        /// </summary>
        private static TIOSerial OpenSerial(string portName)
        {
            TIOSerial serial = new TIOSerial();
            serial.SerialPortName = portName;
            serial.SerialParity = eParity.Even;
            serial.ReadTimeout = 300;
            Assert.True(serial.SerialOpen());
            return serial;
        }

        [Fact]
        public void TransfersBytesBothWaysOverTheLink()
        {
            using (SerialLink link = new SerialLink())
            using (TIOSerial serial = OpenSerial(link.Device))
            using (SerialPort peer = link.OpenPeer())
            {
                // The link's device must be listed and flagged as a USB serial port.
                Assert.Contains(serial.PortList, p => p.PortName == link.Device && p.IsUSBSER);

                List<string> events = new List<string>();
                serial.OnCommTransmitEvent += (s, n, d) => events.Add("TX " + n + " " + d);
                serial.OnCommReceiveEvent += (s, n, d) => events.Add("RX " + n + " " + d);

                Assert.Equal(3u, serial.Write(new byte[] { 0x01, 0xAB, 0xFF }, 3));
                byte[] got = new byte[3];
                for (int i = 0; i < 3; i++)
                    got[i] = (byte)peer.ReadByte();
                Assert.Equal(new byte[] { 0x01, 0xAB, 0xFF }, got);

                peer.Write(new byte[] { 0x10, 0x20, 0x30, 0x40 }, 0, 4);
                byte[] buf = new byte[4];
                Assert.Equal(4u, serial.Read(ref buf, 4));
                Assert.Equal(new byte[] { 0x10, 0x20, 0x30, 0x40 }, buf);

                peer.Write(new byte[] { 0x05, 0x06 }, 0, 2);
                Assert.Equal(new byte[] { 0x05, 0x06 }, serial.ReadAllBytes());

                peer.Write("OK\r\nrest");
                string line;
                // ReadDelim stops after the delimiter and includes it, returning 4 for "OK\r\n"
                // and leaving "rest" for ReadAllText.
                Assert.Equal(4u, serial.ReadDelim(out line, '\n'));
                Assert.Equal("OK\r\n", line);
                Assert.Equal("rest", serial.ReadAllText());

                Assert.Equal(3u, serial.BytesTX);
                // Every byte read counts toward RX: 4 + 2 + 4 + 4 = 14.
                Assert.Equal(14u, serial.BytesRX);
                // Event data is hex for the binary reads and for ReadAllText, while ReadDelim
                // reports its text as received.
                Assert.Equal(new[] { "TX 3 01ABFF", "RX 4 10203040", "RX 2 0506", "RX 4 OK\r\n", "RX 4 72657374" }, events);
            }
        }

        [Fact]
        public void NothingToReadTimesOut()
        {
            using (SerialLink link = new SerialLink())
            using (TIOSerial serial = OpenSerial(link.Device))
            {
                byte[] buf = new byte[2];
                // With nothing sent, Read returns 0 and ReadAllBytes returns null rather than an
                // empty array.
                Assert.Equal(0u, serial.Read(ref buf, 2));
                Assert.Null(serial.ReadAllBytes());

                // The most retries the byte allows still end.
                serial.ReadTimeout = 1;
                serial.NumRetries = 255;
                Assert.True(serial.SerialOpen());
                // The read runs on a task so that a hang fails the test after 10 s instead of
                // blocking it.
                Assert.True(Task.Run(() => serial.ReadAllBytes()).Wait(10000), "read with 255 retries did not end");

                // Disposed inside the using block, so the later Dispose from using must be
                // tolerated as well.
                serial.Dispose();
                Assert.False(serial.Connected);
            }
        }

        [Fact]
        public void ReassigningAnInfiniteTimeoutKeepsThePortOpen()
        {
            using (SerialLink link = new SerialLink())
            {
                DotNetSerialPort port = new DotNetSerialPort();
                port.PortName = link.Device;
                port.ReadTimeout = uint.MaxValue;
                Assert.True(port.Open());
                // Reads the infinite timeout back and sets it again while the port is open, and
                // the port must stay connected.
                port.ReadTimeout = port.ReadTimeout;
                Assert.True(port.Connected);
                port.Close();
            }
        }

        [Fact]
        public void RemovingTheLinkRaisesRemovalAndClosesThePort()
        {
            // The link is kept out of a using block because the test disposes it partway through,
            // removing the device while the port is open.
            SerialLink link = new SerialLink();
            using (TIOSerial serial = OpenSerial(link.Device))
            {
                ManualResetEvent removed = new ManualResetEvent(false);
                ManualResetEvent listChanged = new ManualResetEvent(false);
                serial.OnPortListChangedEvent += (s, e) => listChanged.Set();
                // Only a change to disconnected counts as removal.
                serial.OnConnectedChangeEvent += (s, e) => { if (!serial.Connected) removed.Set(); };

                link.Dispose();

                Assert.True(removed.WaitOne(5000), "no removal event");
                Assert.False(serial.Connected);
                Assert.True(listChanged.WaitOne(1000));
                Assert.DoesNotContain(serial.PortList, p => p.PortName == link.Device);
            }
        }

        [Fact]
        public void AnAddedLinkJoinsThePortList()
        {
            using (TIOSerial serial = new TIOSerial())
            {
                ManualResetEvent listChanged = new ManualResetEvent(false);
                serial.OnPortListChangedEvent += (s, e) => listChanged.Set();
                // DefaultDevice must be absent first, so the event awaited below comes from this
                // link's arrival.
                Assert.DoesNotContain(serial.PortList, p => p.PortName == SerialLink.DefaultDevice);
                using (SerialLink link = new SerialLink())
                {
                    Assert.True(listChanged.WaitOne(7000), "no arrival event");
                    Assert.Contains(serial.PortList, p => p.PortName == link.Device && p.IsUSBSER);
                }
            }
        }

        [Fact]
        public void OpenRefusesAPortThatIsNotListed()
        {
            using (TIOSerial serial = new TIOSerial())
            {
                serial.SerialPortName = "/dev/ttyUSB7";
                // Opening a port name the list does not hold fails and leaves Connected false.
                Assert.False(serial.SerialOpen());
                Assert.False(serial.Connected);
            }
        }
    }
}
