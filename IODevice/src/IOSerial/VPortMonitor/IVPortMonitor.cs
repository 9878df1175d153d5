/*
 * A source of serial port arrival and removal reports and of the list of ports present.
 * WmiVPortMonitor watches WMI, WndProcVPortMonitor watches WM_DEVICECHANGE; reports are raised
 * only between Start and Stop.
 */
using System;

namespace IODevice.IOSerial.VPortMonitor
{
    public enum VPortEventType { Added, Removed };

    public delegate void VPortEvent(object sender, VPortEventType eventType, PortInfo portInfo);

    public interface IVPortMonitor : IDisposable
    {
        event VPortEvent OnVPortEvent;

        void Start();
        void Stop();
        Boolean IsStarted { get; }
        PortInfo[] GetPortList();
    }
}
