/*
 * Uses WMI to report serial ports as they appear and disappear and to list the ports present. The
 * constructor builds two event watchers on root\CIMV2, one for Win32_SerialPort creation and one
 * for deletion, and both stay idle until Start. Their handlers take DeviceID and Description from
 * the event's embedded target instance and raise OnVPortEvent. GetPortList works without the
 * watchers and merges WMI data with the port names the framework reports.
 */
using System;
using Microsoft.Win32;
using System.Management;
using System.Collections.Generic;
using System.IO.Ports;

namespace IODevice.IOSerial.VPortMonitor
{
    public class WmiVPortMonitor : IVPortMonitor, IDisposable
    {
        #region Member Variables

        private ManagementEventWatcher _VPortAdded;
        private ManagementEventWatcher _VPortRemoved;
        private Boolean _disposed;

        #endregion member Variables
        #region ctor/dtor

        // Method that initializes the object
        public WmiVPortMonitor()
        {
            // Instruct WMI to watch for serial ports being added or removed
            ManagementScope vportScope = new ManagementScope(@"root\CIMV2");
            vportScope.Options.EnablePrivileges = true;

            WqlEventQuery addQuery = new WqlEventQuery("__InstanceCreationEvent",
                "TargetInstance ISA 'Win32_SerialPort' ");

            // With WITHIN 5 seconds, WMI polls for new instances at that interval, so an added
            // port can be reported up to about 5 s late; removals are polled every second.
            addQuery.WithinInterval = TimeSpan.FromSeconds(5);

            _VPortAdded = new ManagementEventWatcher(vportScope, addQuery);
            _VPortAdded.EventArrived += new EventArrivedEventHandler(OnVPortAdded);

            WqlEventQuery removeQuery = new WqlEventQuery("__InstanceDeletionEvent",
                "TargetInstance ISA 'Win32_SerialPort' ");

            removeQuery.WithinInterval = TimeSpan.FromSeconds(1);

            _VPortRemoved = new ManagementEventWatcher(vportScope, removeQuery);
            _VPortRemoved.EventArrived += new EventArrivedEventHandler(OnVPortRemoved);
        }

        #region Event Handler

        /// <summary>
        /// Runs on a thread owned by the watcher, not the one that called Start, so UI subscribers
        /// must marshal themselves. The event is raised only when an embedded object yielded a
        /// PortInfo.
        /// </summary>
        private void OnVPortAdded(object sender, EventArrivedEventArgs e)
        {
            PortInfo pi = null;
            try
            {
                foreach (PropertyData pd in e.NewEvent.Properties)
                {
                    ManagementBaseObject mbo = null;
                    // The value of the "TargetInstance" property will 
                    // be a ManagementBaseObject if this event was invoked
                    // because of a change in a Win32_SerialPort
                    // so we just iterate through the properties, looking
                    // for just that one from which we get a ManagementBaseObject

                    if ((mbo = pd.Value as ManagementBaseObject) != null)
                    {
                        String deviceID = mbo.Properties["DeviceID"].Value as String;
                        String des = mbo.Properties["Description"].Value as String;
                        pi = new PortInfo(deviceID, true, des);
                        break;
                    }
                }
            }
            finally
            {
                if ((OnVPortEvent != null) && (pi != null))
                    OnVPortEvent(this, VPortEventType.Added, pi);
            }
        }

        private void OnVPortRemoved(object sender, EventArrivedEventArgs e)
        {
            PortInfo pi = null;
            try
            {
                foreach (PropertyData pd in e.NewEvent.Properties)
                {
                    // The value of the "TargetInstance" property will 
                    // be a ManagementBaseObject if this event was invoked
                    // because of a change in a Win32_SerialPort
                    // so we just iterate through the properties, looking
                    // for just that one from which we get a ManagementBaseObject

                    ManagementBaseObject mbo = null;

                    if ((mbo = pd.Value as ManagementBaseObject) != null)
                    {

                        String deviceID = mbo.Properties["DeviceID"].Value as String;
                        String des = mbo.Properties["Description"].Value as String;
                        // A removed port carries the same true flag as an added one; only the
                        // event type tells them apart.
                        pi = new PortInfo(deviceID, true, des);
                        break;
                    }
                }
            }
            finally
            {
                if ((OnVPortEvent != null) && (pi != null))
                    OnVPortEvent(this, VPortEventType.Removed, pi);
            }
        }
        #endregion Event Handler

        // Don't forget to dispose this instance
        ~WmiVPortMonitor()
        {
            Dispose(false);
        }

        // To suppress all the notifications that we have instantiated here
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases only on an explicit Dispose. The finalizer passes false, which frees nothing
        /// and leaves _disposed false, and a second Dispose is a no-op.
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // dispose objects
                    Stop();
                    _VPortAdded.Dispose();
                    _VPortAdded = null;

                    _VPortRemoved.Dispose();
                    _VPortRemoved = null;
                    _disposed = true;
                }
            }
        }
        #endregion ctor/dtor

        #region VPortMonitor Members

        public event VPortEvent OnVPortEvent;

        /// <summary>
        /// A second call returns early instead of starting the watchers again.
        /// </summary>
        public void Start()
        {
            if (_IsStarted) return;

            // Start listening for assorted events;
            _VPortAdded.Start();
            _VPortRemoved.Start();
            _IsStarted = true;
        }

        public void Stop()
        {
            if (!_IsStarted) return;

            // Stop listening for events
            _VPortAdded.Stop();
            _VPortRemoved.Stop();
            _IsStarted = false;
        }

        private Boolean _IsStarted;

        public Boolean IsStarted
        {
            get { return _IsStarted; }
        }

        /// <summary>
        /// Starts from SerialPort.GetPortNames and then asks WMI for every Win32_SerialPort. An
        /// object whose ProviderType lacks RS232 (case-insensitive) replaces its plain name with an
        /// entry flagged true that carries its Description. Every name left over, RS232 ports
        /// included, is added flagged false with an empty description. For example, names COM1 and
        /// COM5, with WMI listing COM5 under a non-RS232 provider, give COM5 (true, its
        /// description) and COM1 (false, empty).
        /// </summary>
        public PortInfo[] GetPortList()
        {
            List<PortInfo> list = new List<PortInfo>();

            List<String> usedPortList = new List<string>(SerialPort.GetPortNames());
            try
            {
                ManagementScope vportScope = new ManagementScope(@"root\CIMV2");

                vportScope.Options.EnablePrivileges = true;

                ObjectQuery selectQuery = new ObjectQuery("SELECT * FROM Win32_SerialPort");
                ManagementObjectSearcher mosVport = new ManagementObjectSearcher(vportScope, selectQuery);
                foreach (ManagementObject pm in mosVport.Get())
                {
                    // An object without a ProviderType throws here and is skipped, so its name
                    // stays in the plain list.
                    try
                    {
                        String comType = (String)pm.GetPropertyValue("ProviderType");
                        if (comType.IndexOf("RS232", StringComparison.OrdinalIgnoreCase) < 0)
                        {
                            String des = (String)pm.GetPropertyValue("Description");
                            String dev = (String)pm.GetPropertyValue("DeviceID");
                            usedPortList.Remove(dev);
                            list.Add(new PortInfo(dev, true, des));
                        }
                    }
                    catch { }
                }//END Foreach
            }
            catch { }
            // This is also reached when the WMI query itself fails, and the result then holds just
            // the framework names, all flagged false.
            foreach (String lp in usedPortList)
            {
                list.Add(new PortInfo(lp, false, String.Empty));
            }
            // The order comes from PortInfo's own comparison.
            list.Sort();
            return (list.ToArray());
        }
        #endregion VPortMonitor Members
    }
}
