/*
 * Version 2 of the Ed packet format keeps the version 1 byte layout and packing and reports
 * version 2. It replaces unpacking with an overload that returns the payload's offset and length
 * inside the packed buffer instead of copying the payload out. Members marked new hide the version
 * 1 members only for callers holding an EdSerializerVersion2 reference; through an
 * EdSerializerVersion1 reference, the base members run.
 */
using System;

using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common.DataSerializer;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common.DataSerializer.Versions;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.DataSerializer.Versions
{
    public class EdSerializerVersion2 : EdSerializerVersion1, IEdSerializer
    {
        public new const byte VERSION = 2;

        /// <summary>
        /// These are the same offsets as in version 1, declared again because those constants are
        /// private there.
        /// </summary>
        private const int PACKED_OFFSET_PACKET_ID = 0;

        private const int PACKED_OFFSET_SEGMENT_INDEX = PACKED_OFFSET_PACKET_ID + sizeof(int);

        private const int PACKED_OFFSET_DATA_LENGTH = PACKED_OFFSET_SEGMENT_INDEX + sizeof(int);

        private const int PACKED_OFFSET_DATA = PACKED_OFFSET_DATA_LENGTH + sizeof(int);

        private static EdSerializerVersion2 serializerInstance;

        protected EdSerializerVersion2()
        {
        }

        public new static EdSerializerVersion2 Instance()
        {
            if (serializerInstance == null)
            {
                serializerInstance = new EdSerializerVersion2();
            }

            return serializerInstance;
        }

        public override byte SerializerVersion => VERSION;
        
        public new byte[] UnpackEdData(byte[] packedData, out byte segmentIndex, out int segmentPacketId)
        {
            throw new NotImplementedException();
        }

        public new void UnpackEdData(
            byte[] packedData, 
            out byte segmentIndex, 
            out int segmentPacketId, 
            out int dataOffset, 
            out int dataLength)
        {
            if (packedData == null)
            {
                throw new ArgumentNullException(nameof(packedData));
            }

            if (packedData.Length < PACKED_OFFSET_DATA)
            {
                throw new ArgumentException(
                    $"Expected buffer to be at least {PACKED_OFFSET_DATA} bytes in length.",
                    nameof(packedData));
            }
            
            // For example, a 22-byte buffer that declares 10 bytes gives dataOffset 12 and
            // dataLength 10, so the payload is packedData[12..21]. The sum below is a long, so a
            // very large declared length cannot wrap around.
            dataLength = BitConverter.ToInt32(packedData, PACKED_OFFSET_DATA_LENGTH);
            dataOffset = PACKED_OFFSET_DATA;

            var edDataLength = PACKED_OFFSET_DATA + (long)dataLength;

            if (dataLength < 0 || packedData.Length < edDataLength)
            {
                throw new ArgumentException(
                    $"Expected buffer to be at least {edDataLength} bytes in length.",
                    nameof(packedData));
            }
            
            segmentPacketId = BitConverter.ToInt32(packedData, PACKED_OFFSET_PACKET_ID);

            segmentIndex = packedData[PACKED_OFFSET_SEGMENT_INDEX];
        }
    }
}
