/*
 * Contract for versioned binary serializers: WriteData emits a SerializerDataHeader through a
 * BinaryWriter, and ReadData returns one.
 */
using System.IO;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common.DataSerializer
{
    public interface ISerializer
    {
        byte SerializerVersion { get; }

        void WriteData(SerializerDataHeader header, BinaryWriter writer);

        SerializerDataHeader ReadData(BinaryReader reader);
    }
}
