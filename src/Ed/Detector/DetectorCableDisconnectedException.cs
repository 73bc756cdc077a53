/*
 * Exception for a disconnected detector cable, with the standard constructors: none, a message,
 * and a message with its inner cause.
 */
using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Detector
{
    [Serializable]
    public class DetectorCableDisconnectedException : Exception
    {
        public DetectorCableDisconnectedException() { }

        public DetectorCableDisconnectedException(string message) : base(message) { }

        public DetectorCableDisconnectedException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Rebuilds the exception from serialized data; with the Serializable attribute, this lets
        /// the exception be serialized and restored.
        /// </summary>
        protected DetectorCableDisconnectedException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }
}
