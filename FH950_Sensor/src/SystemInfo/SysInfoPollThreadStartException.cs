/*
 * A serializable Exception subclass that carries only a message and an optional inner exception.
 * Its protected constructor lets the runtime rebuild it during deserialization.
 */
using System;
using Modbus;

namespace FH950_Sensor.SystemInfo
{
    [Serializable()]
    public class SysInfoPollThreadStartException : Exception
    {
        public SysInfoPollThreadStartException() : base() { }

        public SysInfoPollThreadStartException(string message) : base(message) { }

        public SysInfoPollThreadStartException(string message, Exception inner) : base(message, inner) { }

        protected SysInfoPollThreadStartException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
