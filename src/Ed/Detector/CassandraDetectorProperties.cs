/*
 * Defines fixed property paths for Cassandra detector values, all nested under one shared
 * detector-properties path from the EdPropertyId set. Static initializers build each path once,
 * and code in the same assembly reads them.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Cassandra;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Detector
{
    internal static class CassandraDetectorProperties
    {
        /// <summary>
        /// This must stay above the public paths because static field initializers run in textual
        /// order; if it came after them, it would still be null when they call Create.
        /// </summary>
        private static readonly PropertyPath DetectorProperties = PropertyPath.Create<EdPropertyId>(EdPropertyId.DetectorProperties);
        /// <summary>
        /// Each path pairs the shared parent with one CassandraPropertyId, so every value here sits
        /// in the same detector-properties branch.
        /// </summary>
        public static readonly PropertyPath FirmwareRevision = PropertyPath.Create(DetectorProperties, CassandraPropertyId.FirmwareRevision);
        public static readonly PropertyPath HardwareRevision = PropertyPath.Create(DetectorProperties, CassandraPropertyId.HardwareRevision);

        /// <summary>
        /// The six values from here down use the same parent-plus-id pattern as the revision paths
        /// above.
        /// </summary>
        public static readonly PropertyPath P5V = PropertyPath.Create(DetectorProperties, CassandraPropertyId.P5V);
        public static readonly PropertyPath N5V = PropertyPath.Create(DetectorProperties, CassandraPropertyId.N5V);
        public static readonly PropertyPath P15V = PropertyPath.Create(DetectorProperties, CassandraPropertyId.P15V);
        public static readonly PropertyPath N15V = PropertyPath.Create(DetectorProperties, CassandraPropertyId.N15V);
        public static readonly PropertyPath HV = PropertyPath.Create(DetectorProperties, CassandraPropertyId.HV);
        public static readonly PropertyPath VRef = PropertyPath.Create(DetectorProperties, CassandraPropertyId.Vref);
    }
}
