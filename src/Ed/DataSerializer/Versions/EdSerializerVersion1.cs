/*
 * Version 1 of the Ed packet format. PackEdData puts a 12-byte header in front of a payload,
 * UnpackEdData checks that header and copies the payload back out, and WriteData writes a packed
 * buffer to a stream behind a serializer data header from the base class. A single instance is
 * created on the first Instance call and reused after that.
 */
using System;
using System.IO;

using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common.DataSerializer;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common.DataSerializer.Versions;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.DataSerializer.Versions
{
    [Obsolete("Use the latest ed serializer version")]
    public class EdSerializerVersion1 : SerializerBaseVersion1, IEdSerializer
    {
        private static EdSerializerVersion1 serializerInstance;

        public const byte VERSION = 1;

        /// <summary>
        /// The packed layout is: packet id int in bytes 0–3, segment index in byte 4 with bytes 5–7
        /// left zero, payload length int in bytes 8–11 and the payload from byte 12. The integers
        /// are written with BitConverter, so they use the machine's byte order.
        /// </summary>
        private const int PACKED_OFFSET_PACKET_ID = 0;

        private const int PACKED_OFFSET_SEGMENT_INDEX = PACKED_OFFSET_PACKET_ID + sizeof(int);

        private const int PACKED_OFFSET_DATA_LENGTH = PACKED_OFFSET_SEGMENT_INDEX + sizeof(int);

        private const int PACKED_OFFSET_DATA = PACKED_OFFSET_DATA_LENGTH + sizeof(int);

        protected EdSerializerVersion1() : base()
        {
        }

        public static EdSerializerVersion1 Instance()
        {
            if (serializerInstance == null)
            {
                serializerInstance = new EdSerializerVersion1();
            }

            return serializerInstance;
        }

        public override byte SerializerVersion => VERSION;

        public void WriteData(byte[] packedData, BinaryWriter writer)
        {
            if (packedData == null)
            {
                throw new ArgumentNullException(nameof(packedData));
            }

            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            // The header records version 1, buffer type 0 and the packed length; the payload
            // follows only when the header reports a non-zero payload length.
            var header = new SerializerDataHeader(
                version: VERSION,
                bufferType: 0,
                bufferLength: packedData.Length);

            WriteData(header, writer);

            if (header.PayloadLength > 0)
            {
                writer.Write(packedData);
            }
        }

        public byte[] PackEdData(byte[] data, byte segmentIndex, int segmentPacketId)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // For example, 10 bytes of data with packet id 5 and segment 2 give a 22-byte buffer:
            // 5 in bytes 0–3, 2 in byte 4, 10 in bytes 8–11 and the data in bytes 12–21.
            var packedData = new byte[PACKED_OFFSET_DATA + data.Length];

            var packetId = BitConverter.GetBytes(segmentPacketId);
            Buffer.BlockCopy(packetId, 0, packedData, PACKED_OFFSET_PACKET_ID, packetId.Length);

            packedData[PACKED_OFFSET_SEGMENT_INDEX] = segmentIndex;

            var dataLength = BitConverter.GetBytes(data.Length);
            Buffer.BlockCopy(dataLength, 0, packedData, PACKED_OFFSET_DATA_LENGTH, dataLength.Length);

            Buffer.BlockCopy(data, 0, packedData, PACKED_OFFSET_DATA, data.Length);

            return packedData;
        }        

        public byte[] UnpackEdData(byte[] packedData, out byte segmentIndex, out int segmentPacketId)
        {
            if (packedData == null)
            {
                throw new ArgumentNullException(nameof(packedData));
            }

            if (packedData.Length < PACKED_OFFSET_DATA)
            {
                throw new ArgumentException(
                    FormattableString.Invariant($"Expected buffer to be at least {PACKED_OFFSET_DATA} bytes in length."),
                    nameof(packedData));
            }

            var dataLength = BitConverter.ToInt32(packedData, PACKED_OFFSET_DATA_LENGTH);

            // The sum is computed as a long, so a length near int.MaxValue cannot wrap to a small
            // value and pass the check. Any bytes past the declared length are ignored.
            var edDataLength = PACKED_OFFSET_DATA + (long)dataLength;

            if (dataLength < 0 || packedData.Length < edDataLength)
            {
                throw new ArgumentException(
                    FormattableString.Invariant($"Expected buffer to be at least {edDataLength} bytes in length."),
                    nameof(packedData));
            }

            segmentPacketId = BitConverter.ToInt32(packedData, PACKED_OFFSET_PACKET_ID);

            segmentIndex = packedData[PACKED_OFFSET_SEGMENT_INDEX];

            var data = new byte[dataLength];
            Buffer.BlockCopy(packedData, PACKED_OFFSET_DATA, data, 0, dataLength);

            return data;
        }

        public void UnpackEdData(
            byte[] packedData,
            out byte segmentIndex,
            out int segmentPacketId,
            out int dataOffset,
            out int dataLength)
        {
            throw new NotImplementedException();
        }
    }
}
