/*
 * Reads and writes the version 1 header that precedes each payload. It consists of a two-byte
 * marker, a version byte, a sequence byte, then message type and payload length as 32-bit
 * integers, 12 bytes in all, little-endian as BinaryWriter writes them. Subclasses only supply
 * SerializerVersion.
 */
using System;
using System.IO;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common.DataSerializer.Versions
{

    public abstract class SerializerBaseVersion1 : ISerializer
    {
        public const byte VERSION = 1;

        private const byte MAGIC_NUMBER_LOW = 0xA5;
        private const byte MAGIC_NUMBER_HIGH = 0x5A;
        /// <summary>
        /// The high byte is shifted up by 8 and added to the low byte; written little-endian, the
        /// low byte reaches the stream first.
        /// </summary>
        private const ushort MAGIC_NUMBER = (MAGIC_NUMBER_HIGH << 8) + MAGIC_NUMBER_LOW;

        /// <summary>
        /// Per-instance counter stamped into each written header; being a byte, it wraps from 255
        /// to 0, and ReadData skips it.
        /// </summary>
        private byte sequenceId = 0;

        public abstract byte SerializerVersion { get; }

        #region ISerializer members

        public void WriteData(SerializerDataHeader header, BinaryWriter writer)
        {
            // Magic Number
            writer.Write(MAGIC_NUMBER);

            writer.Write(header.Version);
            writer.Write(this.sequenceId++);
            writer.Write(header.MessageType);
            writer.Write(header.PayloadLength);
        }

        public SerializerDataHeader ReadData(BinaryReader reader)
        {
            var magicNumber = reader.ReadUInt16();
            // A wrong marker means the stream is misaligned or not in this format, so reading
            // fails here rather than taking garbage as lengths.
            if (magicNumber != MAGIC_NUMBER)
            {
                throw new InvalidDataException($"Data stream does not conform to expected format. Read: {magicNumber}");
            }

            var version = reader.ReadByte();
            // Read sequence Id.
            reader.ReadByte();
            
            var bufferType = reader.ReadInt32();
            var bufferLength = reader.ReadInt32();

            return new SerializerDataHeader(version, bufferType, bufferLength);
        }
        #endregion
    }
}
