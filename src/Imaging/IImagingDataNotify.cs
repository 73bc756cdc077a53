/*
 * Receives imaging data packets per input and a flush signal.
 */
namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging
{
    public interface IImagingDataNotify
    {
        void DataAcquired(byte inputIndex, int inputPacketId, byte[] data);
        void Flush();
    }
}
