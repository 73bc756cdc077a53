/*
 * Holds the single serializer the server side uses for imaging data. InitialiseSerializerInstance
 * must run before SerializerInstance, which throws until then.
 */
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.DataSerializer;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.DataSerializer.Versions;
using System;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging
{
    public static class ImagingSerializerServerFactory
    {
        private static IImagingSerializer serializerInstance;

        public static void InitialiseSerializerInstance(byte serializerVersion)
        {
            // Asking again for the version already loaded returns without replacing the instance.
            if (serializerInstance?.SerializerVersion == serializerVersion)
            {
                return;
            }

            // Currently support only version 1
            if (serializerVersion == ImagingSerializerVersion1.VERSION)
            {
                serializerInstance = ImagingSerializerVersion1.Instance();
                return;
            }
            // Any other version throws and leaves a previously loaded serializer in place.
            throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Unsupported serializer version: {0}", serializerVersion));
        }

        public static IImagingSerializer SerializerInstance()
        {
            if (serializerInstance == null)
            {
                // Reached when no version has been initialised yet.
                throw new InvalidOperationException("Serializer not initialized");
            }
            return serializerInstance;
        }
    }
}
