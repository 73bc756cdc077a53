/*
 * Builds the property paths of an Athena detector once, when the class is first used. Almost all
 * of them sit under the DetectorProperties node and are named by AthenaPropertyId. OperatingState
 * uses the shared DetectorPropertyId instead, and EdMonitorData sits under Segment_0 and is named
 * by EdPropertyId. All are static read-only values for code inside this assembly, and none changes
 * after initialization.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Athena;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Detector
{
    /// <summary>
    /// Paths of an Athena detector's properties, under DetectorProperties (as "DetectorProperties/Name",
    /// which is also the name under which the detector publishes them) and its monitor data under
    /// Segment_0.
    /// </summary>
    internal static class AthenaDetectorProperties
    {
        /// <summary>
        /// Parent node of every path below except EdMonitorData. Static fields are initialized in
        /// textual order, so it must stay declared above the fields that use it, or they would be
        /// built from a null parent.
        /// </summary>
        private static readonly PropertyPath DetectorProperties = PropertyPath.Create<string>("DetectorProperties");
        /// <summary>
        /// Parent of EdMonitorData alone; like DetectorProperties, it must stay above its user so
        /// it is set before use.
        /// </summary>
        private static readonly PropertyPath Segment_0 = PropertyPath.Create<string>("Segment_0");
        /// <summary>
        /// From here on, each path joins DetectorProperties with one AthenaPropertyId member, so
        /// adding a property means adding an enum member and a line like this one.
        /// </summary>
        public static readonly PropertyPath BackBoardAmbientTemperature = PropertyPath.Create(DetectorProperties, AthenaPropertyId.BackBoardAmbientTemperature);
        public static readonly PropertyPath BackBoardId = PropertyPath.Create(DetectorProperties, AthenaPropertyId.BackBoardId);
        public static readonly PropertyPath BackBoardTemperature = PropertyPath.Create(DetectorProperties, AthenaPropertyId.BackBoardTemperature);
        public static readonly PropertyPath BackVoltage = PropertyPath.Create(DetectorProperties, AthenaPropertyId.BackVoltage);
        public static readonly PropertyPath FirmwareVersion = PropertyPath.Create(DetectorProperties, AthenaPropertyId.FirmwareVersion);
        public static readonly PropertyPath FrontBoardHardwareRevision = PropertyPath.Create(DetectorProperties, AthenaPropertyId.FrontBoardHardwareRevision);
        public static readonly PropertyPath FrontBoardId = PropertyPath.Create(DetectorProperties, AthenaPropertyId.FrontBoardId);
        public static readonly PropertyPath FrontBoardP3V3 = PropertyPath.Create(DetectorProperties, AthenaPropertyId.FrontBoardP3V3);
        public static readonly PropertyPath FrontBoardTemperature = PropertyPath.Create(DetectorProperties, AthenaPropertyId.FrontBoardTemperature);
        public static readonly PropertyPath HardwareRevision = PropertyPath.Create(DetectorProperties, AthenaPropertyId.HardwareRevision);
        public static readonly PropertyPath HealthCheckLimits = PropertyPath.Create(DetectorProperties, AthenaPropertyId.HealthCheckLimits);
        public static readonly PropertyPath IsolatedN10V = PropertyPath.Create(DetectorProperties, AthenaPropertyId.IsolatedN10V);
        public static readonly PropertyPath IsolatedN6V = PropertyPath.Create(DetectorProperties, AthenaPropertyId.IsolatedN6V);
        public static readonly PropertyPath IsolatedP3V3 = PropertyPath.Create(DetectorProperties, AthenaPropertyId.IsolatedP3V3);
        public static readonly PropertyPath IsolatedP5V = PropertyPath.Create(DetectorProperties, AthenaPropertyId.IsolatedP5V);
        public static readonly PropertyPath IsolatedP6V = PropertyPath.Create(DetectorProperties, AthenaPropertyId.IsolatedP6V);
        public static readonly PropertyPath N200V = PropertyPath.Create(DetectorProperties, AthenaPropertyId.N200V);
        public static readonly PropertyPath P24V = PropertyPath.Create(DetectorProperties, AthenaPropertyId.P24V);
        public static readonly PropertyPath P3V3 = PropertyPath.Create(DetectorProperties, AthenaPropertyId.P3V3);
        public static readonly PropertyPath P5V = PropertyPath.Create(DetectorProperties, AthenaPropertyId.P5V);
        public static readonly PropertyPath PeltierCurrent = PropertyPath.Create(DetectorProperties, AthenaPropertyId.PeltierCurrent);
        public static readonly PropertyPath PeltierVoltage = PropertyPath.Create(DetectorProperties, AthenaPropertyId.PeltierVoltage);
        /// <summary>
        /// PostResult and PostResultExplanation are separate paths side by side, so each is read on
        /// its own.
        /// </summary>
        public static readonly PropertyPath PostResult = PropertyPath.Create(DetectorProperties, AthenaPropertyId.PostResult);
        public static readonly PropertyPath PostResultExplanation = PropertyPath.Create(DetectorProperties, AthenaPropertyId.PostResultExplanation);
        /// <summary>
        /// Each Preset path has a counterpart without the prefix that is built the same way:
        /// PresetBackVoltage and BackVoltage, and likewise for Ring1, RingN, SensorTemperature and
        /// Substrate. Both members of each pair are separate properties of the node.
        /// </summary>
        public static readonly PropertyPath PresetBackVoltage = PropertyPath.Create(DetectorProperties, AthenaPropertyId.PresetBackVoltage);
        public static readonly PropertyPath PresetRing1Voltage = PropertyPath.Create(DetectorProperties, AthenaPropertyId.PresetRing1Voltage);
        public static readonly PropertyPath PresetRingNVoltage = PropertyPath.Create(DetectorProperties, AthenaPropertyId.PresetRingNVoltage);
        public static readonly PropertyPath PresetSensorTemperature = PropertyPath.Create(DetectorProperties, AthenaPropertyId.PresetSensorTemperature);
        public static readonly PropertyPath PresetSubstrateVoltage = PropertyPath.Create(DetectorProperties, AthenaPropertyId.PresetSubstrateVoltage);
        public static readonly PropertyPath Ring1Voltage = PropertyPath.Create(DetectorProperties, AthenaPropertyId.Ring1Voltage);
        public static readonly PropertyPath RingNVoltage = PropertyPath.Create(DetectorProperties, AthenaPropertyId.RingNVoltage);
        public static readonly PropertyPath SensorTemperature = PropertyPath.Create(DetectorProperties, AthenaPropertyId.SensorTemperature);
        /// <summary>
        /// ShutdownFlags and ShutdownReasons are two separate paths under the same node.
        /// </summary>
        public static readonly PropertyPath ShutdownFlags = PropertyPath.Create(DetectorProperties, AthenaPropertyId.ShutdownFlags);
        public static readonly PropertyPath ShutdownReasons = PropertyPath.Create(DetectorProperties, AthenaPropertyId.ShutdownReasons);
        public static readonly PropertyPath SubstrateVoltage = PropertyPath.Create(DetectorProperties, AthenaPropertyId.SubstrateVoltage);
        public static readonly PropertyPath VoltageReferenceVoltage = PropertyPath.Create(DetectorProperties, AthenaPropertyId.VoltageReferenceVoltage);
        /// <summary>
        /// Built from DetectorPropertyId rather than AthenaPropertyId, with the same parent name
        /// and id as EdDetectorProperties.OperatingState, so both classes name one property of the
        /// node.
        /// </summary>
        public static readonly PropertyPath OperatingState = PropertyPath.Create(DetectorProperties, DetectorPropertyId.OperatingState);
        /// <summary>
        /// The only path outside DetectorProperties: it joins Segment_0 with
        /// EdPropertyId.EdMonitorData.
        /// </summary>
        public static readonly PropertyPath EdMonitorData = PropertyPath.Create(Segment_0, EdPropertyId.EdMonitorData);
    }
}
