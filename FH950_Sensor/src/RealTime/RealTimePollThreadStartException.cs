namespace FH950_Sensor.RealTime
{
    using System;

    /// <summary>
    /// Exception to be raised when failing to start polling thread.
    /// </summary>
    [Serializable]
    public class RealTimePollThreadStartException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the RealTimePollThreadStartException class.
        /// </summary>
        public RealTimePollThreadStartException()
            : base()
        {
            // Nothing to do.
        }

        /// <summary>
        /// Initializes a new instance of the RealTimePollThreadStartException class.
        /// </summary>
        /// <param name="message">Message.</param>
        public RealTimePollThreadStartException(string message)
            : base(message)
        {
            // Nothing to do.
        }

        /// <summary>
        /// Initializes a new instance of the RealTimePollThreadStartException class.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="inner">Inner exception.</param>
        public RealTimePollThreadStartException(string message, Exception inner)
            : base(message, inner)
        {
            // Nothing to do.
        }

        /// <summary>
        /// Initializes a new instance of the RealTimePollThreadStartException class.
        /// </summary>
        /// <param name="info">Serialization Info.</param>
        /// <param name="context">Stream Context.</param>
        protected RealTimePollThreadStartException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // Nothing to do.
        }
    }
}
