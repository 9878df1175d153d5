/*
 * Stand-in for WMI's System.Management on machines without WMI (Mono on Linux), holding only the
 * members that IODevice's WmiVPortMonitor calls. The one class served is Win32_SerialPort: one
 * object per serial device in /dev (ttyS*, ttyUSB*, ttyACM*), with DeviceID as the full device
 * path (the name SerialPort.GetPortNames gives), a Description, and a ProviderType that names
 * RS232 only for ttyS ports. An event watcher looks at /dev once every WithinInterval of its
 * query and raises __InstanceCreationEvent or __InstanceDeletionEvent with the port as
 * TargetInstance.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.Management
{
    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class ConnectionOptions
    {
        public bool EnablePrivileges { get; set; }
    }

    public class ManagementScope
    {
        public ManagementScope(string path)
        {
            Path = path;
            Options = new ConnectionOptions();
        }

        public string Path { get; private set; }

        public ConnectionOptions Options { get; private set; }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; protected set; }

        /// <summary>
        /// The WMI class the query asks about: the FROM class of a SELECT, or the class named by
        /// ISA in an event query's condition.
        /// </summary>
        internal string TargetClass
        {
            get
            {
                Match m = Regex.Match(QueryString, @"(?:FROM|ISA)\s+'?(\w+)'?\s*$", RegexOptions.IgnoreCase);
                return m.Success ? m.Groups[1].Value : string.Empty;
            }
        }
    }

    public class WqlEventQuery : ObjectQuery
    {
        public WqlEventQuery(string eventClassName, string condition)
            : base(string.Format("SELECT * FROM {0} WHERE {1}", eventClassName, condition.Trim()))
        {
            EventClassName = eventClassName;
        }

        public string EventClassName { get; private set; }

        public TimeSpan WithinInterval { get; set; }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }

    public class PropertyDataCollection : IEnumerable
    {
        private readonly List<PropertyData> _properties = new List<PropertyData>();

        internal void Add(string name, object value)
        {
            _properties.Add(new PropertyData(name, value));
        }

        public PropertyData this[string propertyName]
        {
            get
            {
                PropertyData pd = _properties.FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase));
                if (pd == null)
                    throw new ManagementException("Not found");
                return pd;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return _properties.GetEnumerator();
        }
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ManagementBaseObject
    {
        internal ManagementBaseObject()
        {
            Properties = new PropertyDataCollection();
        }

        public PropertyDataCollection Properties { get; private set; }

        public object GetPropertyValue(string propertyName)
        {
            return Properties[propertyName].Value;
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        /// <summary>
        /// A Win32_SerialPort object for one device path such as /dev/ttyUSB0.
        /// </summary>
        internal static ManagementObject SerialPort(string devicePath)
        {
            string name = Path.GetFileName(devicePath);
            bool rs232 = name.StartsWith("ttyS");
            ManagementObject mo = new ManagementObject();
            mo.Properties.Add("DeviceID", devicePath);
            mo.Properties.Add("Description", rs232 ? "Communications Port" : (name.StartsWith("ttyACM") ? "USB Serial Device" : "USB Serial Port"));
            mo.Properties.Add("ProviderType", rs232 ? "RS232 Serial Port" : "Modem Device");
            return mo;
        }

        /// <summary>
        /// The serial devices present in /dev, sorted by path.
        /// </summary>
        internal static string[] SerialDevicePaths()
        {
            try
            {
                return Directory.GetFiles("/dev", "tty*")
                    .Where(p => Regex.IsMatch(Path.GetFileName(p), @"^tty(S|USB|ACM)\d+$") && File.Exists(p))
                    .OrderBy(p => p, StringComparer.Ordinal).ToArray();
            }
            catch (IOException)
            {
                return new string[0];
            }
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(IEnumerable<ManagementObject> objects)
        {
            _objects = new List<ManagementObject>(objects);
        }

        public int Count
        {
            get { return _objects.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return _objects.GetEnumerator();
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly ObjectQuery _query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            // This stub drops the scope argument, whereas the System.Management searcher keeps it
            // as its Scope and runs the query in that namespace.
            _query = query;
        }

        public ManagementObjectCollection Get()
        {
            // Only a query on Win32_SerialPort returns objects here, and any other class gives an
            // empty collection, whereas WMI would look up the class the query names.
            if (_query.TargetClass != "Win32_SerialPort")
                return new ManagementObjectCollection(new ManagementObject[0]);
            return new ManagementObjectCollection(ManagementObject.SerialDevicePaths().Select(ManagementObject.SerialPort));
        }
    }

    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs(ManagementBaseObject newEvent)
        {
            NewEvent = newEvent;
        }

        public ManagementBaseObject NewEvent { get; private set; }
    }

    /// <summary>
    /// Polls /dev on a thread of its own between Start and Stop. A creation query reports devices
    /// that appeared since the last look, a deletion query those that went away.
    /// </summary>
    public class ManagementEventWatcher : IDisposable
    {
        private readonly WqlEventQuery _query;
        private Thread _thread;
        private ManualResetEvent _stop;

        public event EventArrivedEventHandler EventArrived;

        public ManagementEventWatcher(ManagementScope scope, WqlEventQuery query)
        {
            // The scope is ignored in this stub, unlike System.Management, where the watcher's
            // Scope is the namespace it listens in.
            _query = query;
        }

        public void Start()
        {
            if (_thread != null)
                return;
            _stop = new ManualResetEvent(false);
            ManualResetEvent stop = _stop;
            _thread = new Thread(() => Watch(stop));
            _thread.IsBackground = true;
            _thread.Start();
        }

        public void Stop()
        {
            if (_thread == null)
                return;
            _stop.Set();
            if (_thread != Thread.CurrentThread)
                _thread.Join();
            _thread = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private void Watch(ManualResetEvent stop)
        {
            // This stub treats any event class other than __InstanceCreationEvent as a deletion,
            // whereas WMI delivers the event class the query names, such as
            // __InstanceModificationEvent.
            bool creation = _query.EventClassName == "__InstanceCreationEvent";
            TimeSpan interval = _query.WithinInterval > TimeSpan.Zero ? _query.WithinInterval : TimeSpan.FromSeconds(1);
            HashSet<string> known = new HashSet<string>(ManagementObject.SerialDevicePaths());
            while (!stop.WaitOne(interval))
            {
                if (_query.TargetClass != "Win32_SerialPort")
                    continue;
                string[] now = ManagementObject.SerialDevicePaths();
                IEnumerable<string> changed = creation ? now.Where(p => !known.Contains(p)) : known.Where(p => !now.Contains(p));
                foreach (string path in changed.ToArray())
                {
                    ManagementBaseObject ev = new ManagementBaseObject();
                    ev.Properties.Add("TargetInstance", ManagementObject.SerialPort(path));
                    if (EventArrived != null)
                        EventArrived(this, new EventArrivedEventArgs(ev));
                }
                known = new HashSet<string>(now);
            }
        }
    }
}
