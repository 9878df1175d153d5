/*
 * Detects device arrival and removal through WM_DEVICECHANGE messages sent to a hidden message
 * window, and lists COM ports through the SetupAPI. The constructor creates the window and
 * registers it for device interface notifications at once. Start and Stop only toggle a flag that
 * makes WindowProc ignore or handle those messages. For each arrival or removal, the device's
 * interface name is split to find its registry key, and only devices with a PortName value raise
 * OnVPortEvent.
 */
using System;
using IODevice.Win32;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace IODevice.IOSerial.VPortMonitor
{
    public class WndProcVPortMonitor : IVPortMonitor, IDisposable
    {
        #region Member Variables

        private MessageWindow _messageWindow;

        private IntPtr _notificationHandle;

        // To detect redundant calls
        private bool _disposed = false;

        #endregion member Variables
        #region ctor/dtor

        public WndProcVPortMonitor()
        {
            // Create and set up tbe message window on which messages indicating device changes 
            // will be received (WM_DEVICECHANGE).
            _messageWindow = new MessageWindow(new CustomWindowProc(WindowProc));

            // Register the message window for device notifications
            RegisterForNotifications();
        }


        #region Device Notifications

        /// <summary>
        /// Builds a filter for the single device interface class given by the GUID, copies it to
        /// unmanaged memory and registers the message window with it, so WM_DEVICECHANGE arrives
        /// for interfaces of that class. dbcc_size must hold the marshalled size of the structure.
        /// The filter is only read during the call, so its buffer is freed right after it; the
        /// registration is undone on Dispose.
        /// </summary>
        private void RegisterForNotifications()
        {
            DEV_BROADCAST_DEVICEINTERFACE data = new DEV_BROADCAST_DEVICEINTERFACE();
            data.dbcc_size = System.Runtime.InteropServices.Marshal.SizeOf(data);
            data.dbcc_devicetype = Win32Imports.DBT_DEVTYP_DEVICEINTERFACE;
            data.dbcc_reserved = 0;
            data.dbcc_classguid = new Guid("{A5DCBF10-6530-11D2-901F-00C04FB951ED}");
            IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(data.dbcc_size);
            System.Runtime.InteropServices.Marshal.StructureToPtr(data, buffer, true);

            _notificationHandle = Win32Imports.RegisterDeviceNotification(_messageWindow.WindowHwnd, buffer, Win32Imports.DEVICE_NOTIFY_WINDOW_HANDLE);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
        }

        /// <summary>
        /// Notifications arrive from construction on; while the monitor is not started they are
        /// dropped here, neither raised nor kept for later.
        /// </summary>
        private void WindowProc(ref Message msg)
        {
            if (_IsStarted == false) return;

            switch (msg.Msg)
            {
                case Win32Imports.WM_DEVICECHANGE:
                    // WParam indicates event type
                    OnDeviceChange(ref msg);
                    break;
            }
        }

        /// <summary>
        /// LParam is read only once WParam is an arrival or remove-complete code, and dbcc_name
        /// only once the header type confirms a device interface record, because other device
        /// change messages carry a different structure.
        /// </summary>
        private void OnDeviceChange(ref Message msg)
        {
            // If WParam contains DBT_DEVICEARRIVAL, a device has been inserted.
            // If WParam contains DBT_DEVICEREMOVECOMPLETE, a device has been removed.
            if (((Int32)msg.WParam == Win32Imports.DBT_DEVICEARRIVAL) ||
                ((Int32)msg.WParam == Win32Imports.DBT_DEVICEREMOVECOMPLETE))
            {
                DEV_BROADCAST_DEVICEINTERFACE di = (DEV_BROADCAST_DEVICEINTERFACE)System.Runtime.InteropServices.Marshal.PtrToStructure(msg.LParam, typeof(DEV_BROADCAST_DEVICEINTERFACE));

                if (di.dbcc_devicetype == Win32Imports.DBT_DEVTYP_DEVICEINTERFACE)
                {
                    // A null result means no PortName was found, which filters out devices that
                    // are not serial ports.
                    PortInfo pi = GetPortInfo(di.dbcc_name);

                    if (pi != null)
                    {
                        switch ((Int32)msg.WParam)
                        {
                            case Win32Imports.DBT_DEVICEARRIVAL:
                                // Insert the new device
                                DoVPortEvent(VPortEventType.Added, pi);
                                break;

                            case Win32Imports.DBT_DEVICEREMOVECOMPLETE:
                                // Remove the device
                                DoVPortEvent(VPortEventType.Removed, pi);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits the interface name on '#' to build the device's Enum registry path. For
        /// \\?\USB#VID_1234&amp;PID_5678#ABC#{guid}, the first token gives USB after its ?\ marker,
        /// and the path becomes SYSTEM\CurrentControlSet\Enum\USB\VID_1234&amp;PID_5678\ABC.
        /// DeviceDesc there supplies the description and Device Parameters\PortName the port name.
        /// Fewer than three tokens, a missing key, or an empty PortName, yield null.
        /// </summary>
        private static PortInfo GetPortInfo(String deviceString)
        {
            String[] Tokens = deviceString.Split(new Char[] { '#' });
            if (Tokens.Length >= 3)
            {
                // IndexOf finds the ?\ marker and + 2 skips past it.
                String DevClass = Tokens[0].Substring(Tokens[0].IndexOf(@"?\") + 2);
                String DevVidPid = Tokens[1];
                String DevInstance = Tokens[2];

                String Description = String.Empty;
                String PortName = String.Empty;

                String DevRegistry = @"SYSTEM\CurrentControlSet\Enum\" + DevClass + @"\" + DevVidPid + @"\" + DevInstance;
                using (RegistryKey DevKey = Registry.LocalMachine.OpenSubKey(DevRegistry))
                {
                    Object data = DevKey?.GetValue("DeviceDesc");
                    if (data != null)
                    {
                        Description = data.ToString();
                    }
                }

                DevRegistry = DevRegistry + @"\Device Parameters";
                using (RegistryKey DevKey = Registry.LocalMachine.OpenSubKey(DevRegistry))
                {
                    Object data = DevKey?.GetValue("PortName");
                    if (data != null)
                    {
                        PortName = data.ToString();
                    }
                }

                if (PortName.Length > 0)
                {
                    return new PortInfo(PortName, true, Description);
                }
            }
            return null;
        }

        #endregion Device Notifications
        private void DoVPortEvent(VPortEventType eventType, PortInfo portInfo)
        {
            if (OnVPortEvent != null)
                OnVPortEvent(this, eventType, portInfo);
        }

        // Don't forget to dispose this instance
        ~WndProcVPortMonitor()
        {
            Dispose(false);
        }

        // To suppress all the notifications that we have instantiated here
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(Boolean disposing)
        {
            if (!_disposed)
            {
                Win32Imports.UnregisterDeviceNotification(_notificationHandle);
                _disposed = true;
            }
        }
        #endregion ctor/dtor
        #region VPortMonitor Members

        public event VPortEvent OnVPortEvent;

        /// <summary>
        /// Only flips the flag that WindowProc checks; the registration made in the constructor
        /// stays in place.
        /// </summary>
        public void Start()
        {
            if (_IsStarted) return;
            _IsStarted = true;
        }

        public void Stop()
        {
            if (!_IsStarted) return;
            _IsStarted = false;
        }

        private Boolean _IsStarted;

        public Boolean IsStarted
        {
            get { return _IsStarted; }
        }
        /// <summary>
        /// Enumerates the present devices of every setup class named Ports and keeps those whose
        /// friendly name ends in a COM port in parentheses: "USB Serial Device (COM7)" gives COM7
        /// from group 1. The PortInfo flag is true when the device's service name contains usbser.
        /// Each device info list is destroyed in finally, even if reading a property throws.
        /// </summary>
        public PortInfo[] GetPortList()
        {
            Regex rx = new Regex(@".? \((COM\d+)\)$");

            List<PortInfo> list = new List<PortInfo>();

            Guid[] setupGuids = Win32Imports.GetClassGUIDs("Ports");
            foreach (Guid setupGuid in setupGuids)
            {
                Guid guid = setupGuid;
                // DIGCF_PRESENT limits the set to attached devices, and DIGCF_PROFILE to the
                // current hardware profile.
                IntPtr setupSetPortsClasses = Win32Imports.SetupDiGetClassDevs(ref guid, IntPtr.Zero, IntPtr.Zero, Win32Imports.DIGCF_PRESENT | Win32Imports.DIGCF_PROFILE);
                if (setupSetPortsClasses.ToInt64() != Win32Imports.INVALID_HANDLE_VALUE)
                {
                    try
                    {
                        Int32 nIndex = 0;
                        while (true)
                        {
                            SP_DEVINFO_DATA spDevInfoData = new SP_DEVINFO_DATA();
                            // cbSize must be set before every enumeration call. The loop ends at
                            // the first index the API rejects, which includes stepping past the
                            // last device.
                            spDevInfoData.cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(spDevInfoData);
                            if (Win32Imports.SetupDiEnumDeviceInfo(setupSetPortsClasses, nIndex++, ref spDevInfoData) == 0)
                            {
                                break;
                            }

                            Byte[] buffer = new Byte[1024];
                            uint keyType = 0;
                            uint bytesRead = 0;
                            String friendlyName = String.Empty;
                            String name = String.Empty;
                            String portName = String.Empty;
                            String service = String.Empty;
                            bool isUsb = false;

                            if (Win32Imports.SetupDiGetDeviceRegistryProperty(setupSetPortsClasses, ref spDevInfoData, Win32Imports.SPDRP_FRIENDLYNAME, out keyType, buffer, (uint)buffer.Length, out bytesRead))
                            {
                                // Strings come back as UTF-16 with a terminating NUL, which
                                // bytesRead - 2 drops: COM1 arrives as 10 bytes and is decoded
                                // from 8. If the call fails, friendlyName stays empty, the regex
                                // cannot match and the device is skipped.
                                friendlyName = System.Text.Encoding.Unicode.GetString(buffer, 0, ((int)bytesRead - 2)); // Remove terminating NULL char
                            }
                            if (rx.IsMatch(friendlyName))
                            {
                                portName = rx.Match(friendlyName).Groups[1].Value;

                                if (Win32Imports.SetupDiGetDeviceRegistryProperty(setupSetPortsClasses, ref spDevInfoData, Win32Imports.SPDRP_DEVICEDESC, out keyType, buffer, (uint)buffer.Length, out bytesRead))
                                {
                                    name = System.Text.Encoding.Unicode.GetString(buffer, 0, ((int)bytesRead - 2)); // Remove terminating NULL char
                                }
                                if (Win32Imports.SetupDiGetDeviceRegistryProperty(setupSetPortsClasses, ref spDevInfoData, Win32Imports.SPDRP_SERVICE, out keyType, buffer, (uint)buffer.Length, out bytesRead))
                                {
                                    service = System.Text.Encoding.Unicode.GetString(buffer, 0, ((int)bytesRead - 2)); // Remove terminating NULL char
                                }

                                // When the service property cannot be read, service stays empty
                                // and the port is listed with isUsb false.
                                isUsb = (service.IndexOf(@"usbser", 0, StringComparison.OrdinalIgnoreCase) >= 0);     // @"IeeeSerio", @"Serial" or @"usbser" for usb virtual comports)

                                list.Add(new PortInfo(portName, isUsb, name));
                            }
                        }
                    }
                    finally
                    {
                        Win32Imports.SetupDiDestroyDeviceInfoList(setupSetPortsClasses);
                    }
                }
            }
            list.Sort();
            return (list.ToArray());
        }


        #endregion VPortMonitor Members
    }
}
