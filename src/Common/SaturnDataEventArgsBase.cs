/*
 * Base for event data carrying a raw payload with its source and packet ids; the array is stored
 * by reference, so later changes to it are visible to handlers.
 */
using System;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common
{
    public abstract class SaturnDataEventArgsBase : EventArgs
    {
        protected SaturnDataEventArgsBase(byte sourceId, int packetId, byte[] data)
        {
            SourceId = sourceId;
            PacketId = packetId;
            Data = data;
        }

        public byte[] Data { get; }
        public byte SourceId { get; }
        public int PacketId { get; }
    }
}
