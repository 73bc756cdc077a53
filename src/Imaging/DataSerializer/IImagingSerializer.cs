/*
 * Extends ISerializer with imaging-specific packing: raw byte packets tagged by input index and
 * packet id, typed pixel arrays turned into ImagingBufferItem, and buffer items written to or read
 * back from bytes.
 */
using System.Collections.Generic;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common.DataSerializer;
using System.IO;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.DataSerializer
{
    public interface IImagingSerializer : ISerializer
    {
        void SerializeImagingData(ImagingBufferItem bufferItem, BinaryWriter writer);
        IEnumerable<ImagingBufferItem> DeserializeImagingData(byte[] data);
        /// <summary>
        /// Generic over the pixel element type, so one call serves any pixel array.
        /// </summary>
        ImagingBufferItem PackImageData<TPixelType>(TPixelType[] data, int featureId, int pixelIndexOffset, int dataOffset, int bytesDataCount);
        InputImageDataEventArgs PackImageData(byte sourceId, ImagingBufferItem bufferItem);
        byte[] PackImageData(byte[] data, byte inputIndex, int inputPacketId);
        byte[] UnpackImageData(byte[] packedData, out byte inputIndex, out int inputPacketId);
        void WriteData(byte[] packedData, BinaryWriter writer);
    }
}
