/*
 * Exercises Win32SerialPort and WndProcVPortMonitor against SerialLink devices and registry
 * entries. The port tests check the open settings with stty on the link's device, along with
 * transfers, purge, close and a failed open. The monitor tests check how linked devices map to COM
 * names and which WM_DEVICECHANGE messages become Added and Removed events. SendDeviceChange
 * delivers those messages by calling the monitor's window procedure through reflection.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using IODevice.IOSerial;
using IODevice.IOSerial.VPortMonitor;
using IODevice.IOSerial.Win32Serial;
using IODevice.Win32;
using Microsoft.Win32;
using Xunit;

namespace FH950.Tests.IODevice
{
    public class Win32StandInTests
    {
        [Fact]
        public void Win32SerialPortTransfersOverTheLink()
        {
            using (SerialLink link = new SerialLink())
            using (SerialPort peer = link.OpenPeer())
            using (Win32SerialPort port = new Win32SerialPort())
            {
                // COM1 is opened while stty inspects link.Device, so the test depends on COM1
                // resolving to that device.
                port.PortName = "COM1";
                port.ReadTimeout = 200;
                port.BaudRate = 9600;
                port.DataBits = 8;
                Assert.True(port.Open());
                Process stty = Process.Start(new ProcessStartInfo("stty", "-F " + link.Device) { UseShellExecute = false, RedirectStandardOutput = true });
                // stty reading back 9600 baud shows that the BaudRate set above reached the device
                // on Open.
                Assert.Contains("speed 9600 baud", stty.StandardOutput.ReadToEnd());

                Assert.Equal(3u, port.Write(new byte[] { 0x0A, 0x00, 0xFF }, 3));
                Assert.Equal(new[] { 0x0A, 0x00, 0xFF }, new[] { peer.ReadByte(), peer.ReadByte(), peer.ReadByte() });

                peer.Write(new byte[] { 0x41, 0x42, 0x43 }, 0, 3);
                Assert.Equal(0x41, port.ReadByte());
                byte[] buf = new byte[2];
                Assert.Equal(2u, port.Read(ref buf, 2));
                Assert.Equal(new byte[] { 0x42, 0x43 }, buf);

                peer.Write(new byte[] { 0x01 }, 0, 1);
                System.Threading.Thread.Sleep(200);
                // The sleep lets the byte arrive before Purge(true, true) discards it, so the next
                // ReadByte finds nothing and throws.
                port.Purge(true, true);
                Assert.Throws<InvalidOperationException>(() => port.ReadByte());

                port.Close();
                Assert.False(port.Connected);
            }
        }

        [Fact]
        public void Win32SerialPortFailsForAMissingDevice()
        {
            using (Win32SerialPort port = new Win32SerialPort())
            {
                port.PortName = "COM9";
                // No device backs COM9, so Open fails.
                Assert.False(port.Open());
                Assert.False(port.Connected);
            }
        }

        [Fact]
        public void MonitorListsLinkedPortsInNumberOrder()
        {
            // Device numbers map to COM numbers one higher: ttyUSB9 is listed as COM10 and ttyUSB1
            // as COM2.
            using (new SerialLink("/dev/ttyUSB9", "/tmp/fh950-test-peer10"))
            using (new SerialLink("/dev/ttyUSB1", "/tmp/fh950-test-peer2"))
            using (WndProcVPortMonitor monitor = new WndProcVPortMonitor())
            {
                PortInfo[] ports = monitor.GetPortList();
                // The list is in numeric order, COM2 before COM10, not the string order that would
                // put COM10 first.
                Assert.Equal(new[] { "COM2", "COM10" }, ports.Select(p => p.PortName));
                Assert.All(ports, p => Assert.True(p.IsUSBSER));
                Assert.Equal("USB Serial Device", ports[0].DeviceDesc);
            }
        }

        [Fact]
        public void DeviceChangeMessagesReachTheMonitorWhileStarted()
        {
            const string key = @"SYSTEM\CurrentControlSet\Enum\USB\VID_0403&PID_6001\FT0001";
            // The Enum key gives the device's description and, under Device Parameters, its COM
            // name, and the expected events carry both.
            using (RegistryKey dev = Registry.LocalMachine.CreateSubKey(key))
            using (RegistryKey parameters = dev.CreateSubKey("Device Parameters"))
            {
                dev.SetValue("DeviceDesc", "USB Serial Port");
                parameters.SetValue("PortName", "COM5");
            }

            using (WndProcVPortMonitor monitor = new WndProcVPortMonitor())
            {
                var events = new System.Collections.Generic.List<string>();
                monitor.OnVPortEvent += (s, type, pi) => events.Add(type + " " + pi.PortName + " " + pi.IsUSBSER + " " + pi.DeviceDesc);

                // Sent before Start, this arrival must raise no event.
                SendDeviceChange(monitor, Win32Imports.DBT_DEVICEARRIVAL);
                monitor.Start();
                // A device with no Enum key in the registry is no serial port.
                SendDeviceChange(monitor, Win32Imports.DBT_DEVICEARRIVAL, @"\\?\USB#VID_0403&PID_6001#NOKEY#{a5dcbf10-6530-11d2-901f-00c04fb951ed}");
                SendDeviceChange(monitor, Win32Imports.DBT_DEVICEARRIVAL);
                SendDeviceChange(monitor, Win32Imports.DBT_DEVICEREMOVECOMPLETE);
                monitor.Stop();
                // Sent after Stop, this removal must raise no event either, leaving exactly one
                // Added and one Removed.
                SendDeviceChange(monitor, Win32Imports.DBT_DEVICEREMOVECOMPLETE);

                Assert.Equal(new[] { "Added COM5 True USB Serial Port", "Removed COM5 True USB Serial Port" }, events);
            }
        }

        /// <summary>
        /// Plays Windows' part: a WM_DEVICECHANGE for a USB device interface, handed to the
        /// monitor's message window.
        /// </summary>
        private static void SendDeviceChange(WndProcVPortMonitor monitor, int change,
            string name = @"\\?\USB#VID_0403&PID_6001#FT0001#{a5dcbf10-6530-11d2-901f-00c04fb951ed}")
        {
            // The monitor keeps its message window in a private field, so reflection fetches it.
            MessageWindow window = (MessageWindow)typeof(WndProcVPortMonitor)
                .GetField("_messageWindow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(monitor);
            DEV_BROADCAST_DEVICEINTERFACE di = new DEV_BROADCAST_DEVICEINTERFACE();
            // dbcc_size is the marshalled size of the struct, and the unmanaged buffer is
            // allocated to that size.
            di.dbcc_size = Marshal.SizeOf(di);
            di.dbcc_devicetype = Win32Imports.DBT_DEVTYP_DEVICEINTERFACE;
            di.dbcc_name = name;
            IntPtr buffer = Marshal.AllocHGlobal(di.dbcc_size);
            try
            {
                Marshal.StructureToPtr(di, buffer, false);
                Message msg = Message.Create(window.WindowHwnd, Win32Imports.WM_DEVICECHANGE, (IntPtr)change, buffer);
                object[] args = { msg };
                // WndProc is non-public, so it is invoked through reflection with the message as
                // its only argument.
                typeof(MessageWindow).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, args);
            }
            finally
            {
                // The buffer is freed once WndProc returns, so the monitor must read the message
                // data during the call.
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
