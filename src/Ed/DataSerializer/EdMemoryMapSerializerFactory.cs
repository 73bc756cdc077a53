/*
 * Hands out one shared EdMemoryMapSerializer per device index, segment index and server flag
 * within a process. It counts references so that the map is closed only when the last holder calls
 * FreeObject, which means each Instance call must be matched by one FreeObject call.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.DataSerializer
{
    /// <summary>
    /// Store shared EdMemoryMapSerializers, this will mean that we only create one per process, which is shared between
    /// threads.
    /// </summary>
    public static class EdMemoryMapSerializerFactory
    {
        /// <summary>
        /// Takes the first digit after "Index" or "ed_" in the device id, so "ed_3" gives 3. Only
        /// one digit is captured, and an id with no match makes the parse throw.
        /// </summary>
        private static readonly Regex DeviceIdRegex = new Regex(@"(?:(?:Index)|(?:ed_)).*?(\d)", RegexOptions.Compiled);
        private static readonly object SyncLock = new object();
        private static readonly Dictionary<(int deviceIndex, int segmentIndex, bool isServer), (EdMemoryMapSerializer serializer, int referenceCount)> Instances = new Dictionary<(int deviceIndex, int segmentIndex, bool isServer), (EdMemoryMapSerializer serializer, int referenceCount)>();

        public static EdMemoryMapSerializer Instance(string deviceId, int segmentIndex, bool isServer)
        {
            int ExtractDeviceIndex(string value)
            {
                return int.Parse(DeviceIdRegex.Match(value).Groups[1].Value, CultureInfo.InvariantCulture);
            }

            var deviceIndex = ExtractDeviceIndex(deviceId);

            lock (SyncLock)
            {
                var key = (deviceIndex, segmentIndex, isServer);

                // The map is opened while the lock is held, so concurrent first calls for the same
                // key create only one serializer.
                if (!Instances.ContainsKey(key))
                {
                    Instances[key] = (new EdMemoryMapSerializer(deviceIndex, segmentIndex, isServer), 0);
                }

                Instances[key] = (Instances[key].serializer, Instances[key].referenceCount + 1);

                return Instances[key].serializer;
            }
        }

        /// <summary>
        /// A serializer that is not registered is closed at once; a registered one is closed and
        /// removed only when its count reaches zero.
        /// </summary>
        public static void FreeObject(EdMemoryMapSerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            var key = (serializer.DeviceIndex, serializer.SegmentIndex, serializer.IsServer);

            lock (SyncLock)
            {
                if (!Instances.TryGetValue(key, out var instance))
                {
                    serializer.CloseAndFree();

                    return;
                }

                Instances[key] = (instance.serializer, instance.referenceCount - 1);

                if (Instances[key].referenceCount == 0)
                {
                    serializer.CloseAndFree();

                    Instances.Remove(key);
                }
            }
        }
    }
}
