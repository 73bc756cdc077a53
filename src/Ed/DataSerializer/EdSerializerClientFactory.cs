/*
 * Returns the shared version 2 Ed serializer, so callers work with the current packet format
 * through IEdSerializer alone.
 */
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.DataSerializer.Versions;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.DataSerializer
{
    /// <summary>
    /// Provide data serializers
    /// </summary>
    public static class EdSerializerClientFactory
    {
        public static IEdSerializer SerializerInstance()
        {
            return EdSerializerVersion2.Instance();
        }
    }
}
