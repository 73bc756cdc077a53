/*
 * Extends ISerializer with packing and unpacking of ED data tagged by segment index and segment
 * packet id.
 */
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common.DataSerializer;
using System.IO;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.DataSerializer
{
    public interface IEdSerializer : ISerializer
    {
        void WriteData(byte[] packedData, BinaryWriter writer);
        byte[] PackEdData(byte[] data, byte segmentIndex, int segmentPacketId);

        /// <summary>
        /// Steers callers to the overload that reports payload offset and length instead of
        /// returning a byte array.
        /// </summary>
        [System.Obsolete("Use the other one")]
        byte[] UnpackEdData(byte[] packedData, out byte segmentIndex, out int segmentPacketId);
        void UnpackEdData(byte[] packedData, out byte segmentIndex, out int segmentPacketId, out int dataOffset, out int dataLength);
    }
}
