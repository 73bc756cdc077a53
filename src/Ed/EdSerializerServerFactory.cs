/*
 * Keeps one process-wide serializer, chosen by version number, and hands it out on request.
 * InitialiseSerializerInstance must run first, because until then SerializerInstance throws.
 * EdServerProxy.DataAcquired fetches the serializer for every packet, so initialising again with
 * another version changes how later packets are packed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.DataSerializer;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.DataSerializer.Versions;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed
{
    public static class EdSerializerServerFactory
    {
        [SuppressMessage("Microsoft.Usage", "CA2211:NonConstantFieldsShouldNotBeVisible", Justification = "Server that implements a fixed DAQ server data interface requires the instance.")]
        private static IEdSerializer serializerInstance;

        /// <summary>
        /// Replaces the serializer only when none is set or its version differs. With none set, the
        /// null-conditional read yields null, which never equals a byte, so the first call always
        /// assigns one.
        /// </summary>
        public static void InitialiseSerializerInstance(byte serializerVersion)
        {
            // Note: the classes that return the instance are singletons, but the interfaces rely on
            //       the singleton belonging to this class, 
            //       so the values are always available in the correct instances. 
            if (serializerInstance?.SerializerVersion != serializerVersion)
            {
                switch (serializerVersion)
                {
                    case 1:
                        serializerInstance = EdSerializerVersion1.Instance();
                        break;

                    case 2:
                        serializerInstance = EdSerializerVersion2.Instance();
                        break;

                    default:
                        // Throws before anything is assigned, so an unsupported version such as 3
                        // leaves any earlier serializer in place.
                        throw new NotSupportedException(System.FormattableString.Invariant($"Unsupported serializer version: {serializerVersion}"));
                }
            }
        }

        public static IEdSerializer SerializerInstance()
        {
            if (serializerInstance == null)
            {
                throw new InvalidOperationException("Serializer not initialized");
            }

            return serializerInstance;
        }
    }
}
