/*
 * Receives ED data packets with segment, packet id and payload range.
 */
namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed
{
    public interface IEdDataNotify
    {
        void DataAcquired(byte segmentIndex, int segmentPacketId, int dataOffset, int dataLength, byte[] data);
    }
}
