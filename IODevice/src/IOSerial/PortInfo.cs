/*
 * Describes one serial port in the port list: its name, whether it is a USB serial adapter, and a
 * device description. All three values are fixed when the object is created. Ports sort by the
 * number after "COM", so COM2 comes before COM10, the reverse of a plain string sort.
 */
using System;

namespace IODevice.IOSerial
{
    public class PortInfo : IComparable
    {
        internal PortInfo(string portName, bool isUSBSER, string deviceDesc)
        {
            PortName = portName;
            IsUSBSER = isUSBSER;
            DeviceDesc = deviceDesc;
        }

        public string PortName { get; private set; }

        public bool IsUSBSER { get; private set; }

        public string DeviceDesc { get; private set; }

        /// <summary>
        /// Parses the digits after the first "COM". "COM12" gives 12, and a name without "COM"
        /// or without digits after it gives 0.
        /// </summary>
        public int GetPortNum()
        {
            int iPortNum = 0;
            int iLoc = PortName.IndexOf("COM");

            if (iLoc >= 0)
            {
                Int32.TryParse(System.Text.RegularExpressions.Regex.Match(PortName.Substring(iLoc + 3), @"^\d*").Value, out iPortNum);
            }

            return iPortNum;
        }

        public override string ToString()
        {
            return PortName;
        }

        #region IComparable Members

        /// <summary>
        /// Objects that are not PortInfo compare as equal to this one.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is PortInfo)
            {
                if (GetPortNum() > (obj as PortInfo).GetPortNum())
                {
                    return 1;
                }
                else if (GetPortNum() < (obj as PortInfo).GetPortNum())
                {
                    return -1;
                }
            }
            return 0;
        }

        #endregion
    }
}
