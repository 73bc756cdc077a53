/*
 * Event arguments for one received imaging buffer, passing input index, packet id and bytes to the
 * base class.
 */
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging
{
    public class ImagingInputDataEventArgs : SaturnDataEventArgsBase
    {
        internal ImagingInputDataEventArgs(byte sourceId, int inputPacketId, byte[] data)
            : base(sourceId, inputPacketId, data)
        {
        }
    }
}
