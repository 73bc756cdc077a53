/*
 * Immutable header of one framed message: format version, message type and payload length in
 * bytes, filled from constructor parameters whose names differ from the properties.
 */
using System;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common.DataSerializer
{
    public sealed class SerializerDataHeader
    {
        public SerializerDataHeader(byte version, int bufferType, int bufferLength)
        {
            Version = version;
            MessageType = bufferType;
            PayloadLength = bufferLength;
        }

        public byte Version { get; }

        public int MessageType { get; }

        public int PayloadLength { get; }
    }
}
