/*
 * Returns the shared version-1 imaging serializer, the only version handed out here.
 */
namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.DataSerializer
{
    using Versions;

    public static class ImagingSerializerClientFactory
    {
        public static IImagingSerializer SerializerInstance()
        {
            return ImagingSerializerVersion1.Instance();
        }
    }
}
