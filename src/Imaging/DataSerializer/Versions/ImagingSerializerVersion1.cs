/*
 * Writes imaging buffer items as records: a version-1 header, written and read by the inherited
 * WriteData and ReadData, followed by the raw payload. It reads such records back lazily from a
 * byte array. It also builds and parses two fixed binary layouts with BitConverter, in machine
 * byte order. The image-data layout holds feature id, pixel index, byte length and data. The
 * packed input layout holds packet id, input index, byte length and data. One shared instance is
 * handed out through Instance.
 */
namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.DataSerializer.Versions
{
    using System.Collections.Generic;
    using System.IO;
    using Common.DataSerializer;
    using Common.DataSerializer.Versions;
    using global::NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;

    public class ImagingSerializerVersion1 : SerializerBaseVersion1, IImagingSerializer
    {
        /// <summary>
        /// Every header is written with this version, and deserialization throws on any record
        /// carrying another.
        /// </summary>
        public const byte VERSION = 1;

        /// <summary>
        /// Image-data layout: three 4-byte ints at offsets 0, 4 and 8, with data starting at offset
        /// 12.
        /// </summary>
        private const int IMAGE_OFFSET_FEATURE_ID = 0;
        private const int IMAGE_OFFSET_PIXEL_INDEX = IMAGE_OFFSET_FEATURE_ID + sizeof(int);
        private const int IMAGE_OFFSET_LENGTH = IMAGE_OFFSET_PIXEL_INDEX + sizeof(int);
        private const int IMAGE_OFFSET_DATA = IMAGE_OFFSET_LENGTH + sizeof(int);

        /// <summary>
        /// Packed layout: packet id at 0, input index as one byte at 4 with bytes 5 to 7 left zero,
        /// data length at 8, and data from 12.
        /// </summary>
        private const int PACKED_OFFSET_PACKET_ID = 0;
        private const int PACKED_OFFSET_INPUT_INDEX = PACKED_OFFSET_PACKET_ID + sizeof(int);
        private const int PACKED_OFFSET_DATA_LENGTH = PACKED_OFFSET_INPUT_INDEX + sizeof(int);
        private const int PACKED_OFFSET_DATA = PACKED_OFFSET_DATA_LENGTH + sizeof(int);

        private static ImagingSerializerVersion1 serializerInstance;

        /// <summary>
        /// Protected, so instances come from Instance or a subclass.
        /// </summary>
        protected ImagingSerializerVersion1()
        {
        }

        public override byte SerializerVersion
        {
            get
            {
                return VERSION;
            }
        }

        /// <summary>
        /// Unknown types throw before the writer is checked. Types other than ImageData pass both
        /// checks and write nothing.
        /// </summary>
        public void SerializeImagingData(ImagingBufferItem bufferItem, BinaryWriter writer)
        {
            // Sanity check
            if (bufferItem.ImagingBufferType == ImagingBufferType.Unknown)
            {
                throw new System.InvalidOperationException("Invalid ImagingBufferType");
            }

            // validate writer
            if (null == writer)
            {
                throw new System.ArgumentNullException(nameof(writer));
            }

            switch (bufferItem.ImagingBufferType)
            {
                case ImagingBufferType.ImageData:
                    SerializeImagingDataImpl(bufferItem, writer);
                    break;
            }
        }

        private void SerializeImagingDataImpl(ImagingBufferItem bufferItem, BinaryWriter writer)
        {
            // A null buffer is written as a header with payload length 0 and no payload bytes.
            int dataLength = bufferItem.Buffer?.Length ?? 0;

            // The buffer type is stored as the header's message type so that deserialization can
            // restore it.
            var header = new SerializerDataHeader(VERSION, (int)bufferItem.ImagingBufferType, dataLength);
            WriteData(header, writer);

            // Write out data
            if (header.PayloadLength > 0)
            {
                writer.Write(bufferItem.Buffer);
            }
        }

        public IEnumerable<ImagingBufferItem> DeserializeImagingData(byte[] data)
        {
            if (null == data)
            {
                throw new System.ArgumentNullException(nameof(data));
            }
            // The null check sits outside the iterator, so a null array throws at call time rather
            // than on first enumeration.
            return DeserializeImagingDataImpl(data);
        }

        private IEnumerable<ImagingBufferItem> DeserializeImagingDataImpl(byte[] data)
        {
            // The reader and stream are disposed when enumeration finishes or the enumerator is
            // disposed.
            using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
            {
                // Records are read back to back until the stream ends; an empty array yields
                // nothing.
                while (reader.BaseStream.Position != reader.BaseStream.Length)
                {
                    SerializerDataHeader header = this.ReadData(reader);
                    if (header.Version != VERSION)
                    {
                        throw new InvalidDataException("Invalid serializer version");
                    }

                    var dataType = (ImagingBufferType)header.MessageType;

                    // A zero-length payload comes back as a null buffer, matching what a null
                    // buffer serializes to.
                    byte[] buffer = null;
                    if (header.PayloadLength > 0)
                    {
                        // BinaryReader.ReadBytes returns fewer bytes than asked when the stream
                        // ends first.
                        buffer = reader.ReadBytes(header.PayloadLength);
                    }

                    var imagingBufferItem = new ImagingBufferItem(dataType, buffer);
                    buffer = null;
                    yield return imagingBufferItem;
                }
            }
        }

        /// <summary>
        /// Reads the image-data header fields and wraps the whole buffer with data offset 12,
        /// instead of copying the pixels out.
        /// </summary>
        public InputImageDataEventArgs PackImageData(byte sourceId, ImagingBufferItem bufferItem)
        {
            if (bufferItem.ImagingBufferType != ImagingBufferType.ImageData)
            {
                throw new System.InvalidOperationException("Invalid bufferItem.ImagingBufferType, please provide a ImageData buffer item");
            }
            else
            {
                int featureId = System.BitConverter.ToInt32(bufferItem.Buffer, IMAGE_OFFSET_FEATURE_ID);
                int pixelIndex = System.BitConverter.ToInt32(bufferItem.Buffer, IMAGE_OFFSET_PIXEL_INDEX);

                int length = System.BitConverter.ToInt32(bufferItem.Buffer, IMAGE_OFFSET_LENGTH);
                // Example: a 28-byte buffer must carry a length field of 16, since 16 + 12 = 28.
                // Any other value throws.
                if (length + IMAGE_OFFSET_DATA != bufferItem.Buffer.Length)
                {
                    throw new System.InvalidOperationException("Invalid length extracted from buffer");
                }

                return new InputImageDataEventArgs(sourceId, featureId, pixelIndex, bufferItem.Buffer, IMAGE_OFFSET_DATA);
            }
        }

        /// <summary>
        /// Builds an image-data buffer. dataOffset and bytesDataCount are byte counts into data, as
        /// Buffer.BlockCopy requires, and BlockCopy accepts only arrays of primitive types.
        /// Example: four floats copied from offset 0 with 16 bytes give a 28-byte buffer.
        /// </summary>
        public ImagingBufferItem PackImageData<TPixelType>(TPixelType[] data, int featureId, int pixelIndexOffset, int dataOffset, int bytesDataCount)
        {
            if (data == null)
            {
                throw new System.ArgumentNullException(nameof(data));
            }

            byte[] buffer = new byte[IMAGE_OFFSET_DATA + bytesDataCount];

            var bufferFeatureId = System.BitConverter.GetBytes(featureId);
            var bufferPixelIndexOffset = System.BitConverter.GetBytes(pixelIndexOffset);
            var bufferDataLength = System.BitConverter.GetBytes(bytesDataCount);

            System.Buffer.BlockCopy(bufferFeatureId, 0, buffer, IMAGE_OFFSET_FEATURE_ID, bufferFeatureId.Length);
            System.Buffer.BlockCopy(bufferPixelIndexOffset, 0, buffer, IMAGE_OFFSET_PIXEL_INDEX, bufferPixelIndexOffset.Length);
            System.Buffer.BlockCopy(bufferDataLength, 0, buffer, IMAGE_OFFSET_LENGTH, bufferDataLength.Length);
            System.Buffer.BlockCopy(data, dataOffset, buffer, IMAGE_OFFSET_DATA, bytesDataCount);

            return new ImagingBufferItem(ImagingBufferType.ImageData, buffer);
        }

        public byte[] PackImageData(byte[] data, byte inputIndex, int inputPacketId)
        {            
            if (data == null)
            {
                throw new System.ArgumentNullException(nameof(data));
            }

            // Example: 10 data bytes give a 22-byte packed array.
            var packedData = new byte[PACKED_OFFSET_DATA + data.Length];

            byte[] bufferPacketId = System.BitConverter.GetBytes(inputPacketId);
            System.Buffer.BlockCopy(bufferPacketId, 0, packedData, PACKED_OFFSET_PACKET_ID, bufferPacketId.Length);
            packedData[PACKED_OFFSET_INPUT_INDEX] = inputIndex;
            byte[] bufferDataLength = System.BitConverter.GetBytes(data.Length);
            System.Buffer.BlockCopy(bufferDataLength, 0, packedData, PACKED_OFFSET_DATA_LENGTH, bufferDataLength.Length);
            System.Buffer.BlockCopy(data, 0, packedData, PACKED_OFFSET_DATA, data.Length);

            return packedData;
        }

        public byte[] UnpackImageData(byte[] packedData, out byte inputIndex, out int inputPacketId)
        {
            if (packedData == null)
            {
                throw new System.ArgumentNullException(nameof(packedData));
            }
            // Without the full 12-byte prefix, the length field at offset 8 cannot be read.
            if (packedData.Length < PACKED_OFFSET_DATA)
            {
                throw new System.ArgumentException(System.FormattableString.Invariant($"Expected buffer to be at least {PACKED_OFFSET_DATA} bytes in length."), nameof(packedData));
            }

            var dataLength = System.BitConverter.ToInt32(packedData, PACKED_OFFSET_DATA_LENGTH);
            var expectedPackedDataLength = PACKED_OFFSET_DATA + dataLength;
            // Example: a length field of 10 needs at least 22 bytes. A longer array is accepted,
            // and its extra bytes are dropped.
            if (packedData.Length < expectedPackedDataLength)
            {
                throw new System.ArgumentException(System.FormattableString.Invariant($"Expected buffer to be at least {expectedPackedDataLength} bytes in length."), nameof(packedData));
            }

            inputPacketId = System.BitConverter.ToInt32(packedData, PACKED_OFFSET_PACKET_ID);
            inputIndex = packedData[PACKED_OFFSET_INPUT_INDEX];

            var data = new byte[dataLength];
            System.Buffer.BlockCopy(packedData, PACKED_OFFSET_DATA, data, 0, dataLength);
            return data;
        }

        /// <summary>
        /// Frames an already packed array as one record, with message type 0 and the array as
        /// payload. An empty array writes only the header.
        /// </summary>
        public void WriteData(byte[] packedData, BinaryWriter writer)
        {
            // validate packedData
            if (null == packedData)
            {
                throw new System.ArgumentNullException(nameof(packedData));
            }
            // validate writer
            if (null == writer)
            {
                throw new System.ArgumentNullException(nameof(writer));
            }

            int dataLength = packedData.Length;
            var header = new SerializerDataHeader(VERSION, 0, dataLength);
            WriteData(header, writer);

            // Write out data
            if (header.PayloadLength > 0)
            {
                writer.Write(packedData);
            }
        }

        /// <summary>
        /// Creates the shared instance on the first call and returns that same instance afterwards.
        /// </summary>
        public static ImagingSerializerVersion1 Instance()
        {
            if (null == serializerInstance)
            {
                serializerInstance = new ImagingSerializerVersion1();
            }
            return serializerInstance;
        }
    }
}
