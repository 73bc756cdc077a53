/*
 * Event data for one received Ed packet. The base class keeps the source id, packet id and byte
 * array, and this class adds the payload's offset and length within that array.
 */
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed
{
    public class EdSegmentDataEventArgs : SaturnDataEventArgsBase
    {
        public EdSegmentDataEventArgs(byte sourceId, int packetId, int dataOffset, int dataLength, byte[] data)
            : base(sourceId, packetId, data)
        {
            this.DataOffset = dataOffset;
            this.DataLength = dataLength;
        }

        public int DataLength { get; }

        public int DataOffset { get; }
    }
}
