/*
 * Holds the fixed property paths used to read and preset XMax detector values in a property bag.
 * Almost every path joins the private DetectorProperties root with a member of XMaxPropertyId, so
 * an address changes only if that root or the id changes. The one exception is EdMonitorData,
 * which hangs off a separate Segment_0 root and uses a literal name. Other classes in the
 * assembly, such as XMaxDetectorCapabilities, read these fields to locate capabilities by path.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.XMax;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Detector
{
    /// <summary>
    /// Internal and static, so the paths are shared by all callers within the assembly and created
    /// once per application domain.
    /// </summary>
    internal static class XMaxDetectorProperties
    {
        // ReSharper disable InconsistentNaming
        private static readonly PropertyPath DetectorProperties = PropertyPath.Create("DetectorProperties");
        /// <summary>
        /// Static initializers run in textual order, so DetectorProperties and Segment_0 must stay
        /// declared above every field that builds on them. If they were moved below, they would
        /// still be null when those fields are created.
        /// </summary>
        private static readonly PropertyPath Segment_0 = PropertyPath.Create("Segment_0");
        /// <summary>
        /// Each public path pairs the DetectorProperties root with the XMaxPropertyId member of the
        /// same name. Renaming a field here does not change the path it points to.
        /// </summary>
        public static readonly PropertyPath FrontBoardHardwareRevision = PropertyPath.Create(DetectorProperties, XMaxPropertyId.FrontBoardHardwareRevision);
        public static readonly PropertyPath BackVoltage = PropertyPath.Create(DetectorProperties, XMaxPropertyId.BackVoltage);
        public static readonly PropertyPath Ring1Voltage = PropertyPath.Create(DetectorProperties, XMaxPropertyId.Ring1Voltage);
        public static readonly PropertyPath RingNVoltage = PropertyPath.Create(DetectorProperties, XMaxPropertyId.RingNVoltage);
        public static readonly PropertyPath SubstrateVoltage = PropertyPath.Create(DetectorProperties, XMaxPropertyId.SubstrateVoltage);
        public static readonly PropertyPath DetectorTemperature = PropertyPath.Create(DetectorProperties, XMaxPropertyId.DetectorTemperature);
        public static readonly PropertyPath BackBoardTemperature = PropertyPath.Create(DetectorProperties, XMaxPropertyId.BackBoardTemperature);
        public static readonly PropertyPath FrontBoardTemperature = PropertyPath.Create(DetectorProperties, XMaxPropertyId.FrontBoardTemperature);
        public static readonly PropertyPath PeltierCurrent = PropertyPath.Create(DetectorProperties, XMaxPropertyId.PeltierCurrent);
        public static readonly PropertyPath PeltierVoltage = PropertyPath.Create(DetectorProperties, XMaxPropertyId.PeltierVoltage);
        /// <summary>
        /// The five Preset paths for back, ring 1, ring N, substrate voltage and detector
        /// temperature are the keys XMaxDetectorCapabilities looks up to find the limits for each
        /// preset.
        /// </summary>
        public static readonly PropertyPath PresetBackVoltage = PropertyPath.Create(DetectorProperties, XMaxPropertyId.PresetBackVoltage);
        public static readonly PropertyPath PresetRing1Voltage = PropertyPath.Create(DetectorProperties, XMaxPropertyId.PresetRing1Voltage);
        public static readonly PropertyPath PresetRingNVoltage = PropertyPath.Create(DetectorProperties, XMaxPropertyId.PresetRingNVoltage);
        public static readonly PropertyPath PresetSubstrateVoltage = PropertyPath.Create(DetectorProperties, XMaxPropertyId.PresetSubstrateVoltage);
        public static readonly PropertyPath PresetDetectorTemperature = PropertyPath.Create(DetectorProperties, XMaxPropertyId.PresetDetectorTemperature);
        /// <summary>
        /// PresetHVVoltage gets no capability lookup in XMaxDetectorCapabilities, so no preset
        /// range is registered for it there.
        /// </summary>
        public static readonly PropertyPath PresetHVVoltage = PropertyPath.Create(DetectorProperties, XMaxPropertyId.PresetHVVoltage);
        public static readonly PropertyPath FirmwareRevision = PropertyPath.Create(DetectorProperties, XMaxPropertyId.FirmwareRevision);
        public static readonly PropertyPath HardwareRevision = PropertyPath.Create(DetectorProperties, XMaxPropertyId.HardwareRevision);
        public static readonly PropertyPath ShutdownFlags = PropertyPath.Create(DetectorProperties, XMaxPropertyId.ShutdownFlags);
        public static readonly PropertyPath ShutdownReasons = PropertyPath.Create(DetectorProperties, XMaxPropertyId.ShutdownReasons);
        public static readonly PropertyPath P24VUnregulated = PropertyPath.Create(DetectorProperties, XMaxPropertyId.P24VUnregulated);
        public static readonly PropertyPath N24VUnregulated = PropertyPath.Create(DetectorProperties, XMaxPropertyId.N24VUnregulated);
        public static readonly PropertyPath P24V = PropertyPath.Create(DetectorProperties, XMaxPropertyId.P24V);
        public static readonly PropertyPath N24V = PropertyPath.Create(DetectorProperties, XMaxPropertyId.N24V);
        public static readonly PropertyPath P5V = PropertyPath.Create(DetectorProperties, XMaxPropertyId.P5V);
        public static readonly PropertyPath N5V = PropertyPath.Create(DetectorProperties, XMaxPropertyId.N5V);
        public static readonly PropertyPath P5VA = PropertyPath.Create(DetectorProperties, XMaxPropertyId.P5VA);
        public static readonly PropertyPath FrontBoardP2V5Ref = PropertyPath.Create(DetectorProperties, XMaxPropertyId.FrontBoardP2V5Ref);
        public static readonly PropertyPath HVVoltage = PropertyPath.Create(DetectorProperties, XMaxPropertyId.HVVoltage);
        //
        // Slide specific
        //
        public static readonly PropertyPath SlideP2V5Ref = PropertyPath.Create(DetectorProperties, XMaxPropertyId.SlideP2V5Ref);
        /// <summary>
        /// From SlideP2V5Ref down to SlideStatistics, the Slide paths share the same
        /// DetectorProperties root as the rest, and only the id tells them apart.
        /// </summary>
        public static readonly PropertyPath SlideP24V = PropertyPath.Create(DetectorProperties, XMaxPropertyId.SlideP24V);
        public static readonly PropertyPath SlideP5V = PropertyPath.Create(DetectorProperties, XMaxPropertyId.SlideP5V);
        public static readonly PropertyPath SlideP11V = PropertyPath.Create(DetectorProperties, XMaxPropertyId.SlideP11V);
        public static readonly PropertyPath SlideCurrent = PropertyPath.Create(DetectorProperties, XMaxPropertyId.SlideCurrent);
        public static readonly PropertyPath SlidePositionState = PropertyPath.Create(DetectorProperties, XMaxPropertyId.SlidePositionState);
        public static readonly PropertyPath SlideActivity = PropertyPath.Create(DetectorProperties, XMaxPropertyId.SlideActivity);
        public static readonly PropertyPath SlideStatistics = PropertyPath.Create(DetectorProperties, XMaxPropertyId.SlideStatistics);
        public static readonly PropertyPath ProcessorId = PropertyPath.Create(DetectorProperties, XMaxPropertyId.ProcessorId);
        public static readonly PropertyPath ProcessorVersion = PropertyPath.Create(DetectorProperties, XMaxPropertyId.ProcessorVersion);
        /// <summary>
        /// Like PresetHVVoltage, PresetPeltierVoltage has no range lookup among the preset
        /// capabilities built for XMax.
        /// </summary>
        public static readonly PropertyPath PresetPeltierVoltage = PropertyPath.Create(DetectorProperties, XMaxPropertyId.PresetPeltierVoltage);
        public static readonly PropertyPath PostResult = PropertyPath.Create(DetectorProperties, XMaxPropertyId.PostResult);
        public static readonly PropertyPath PostResultExplanation = PropertyPath.Create(DetectorProperties, XMaxPropertyId.PostResultExplanation);
        public static readonly PropertyPath MultiDetectorPositionInterlockType1InclusionMode = PropertyPath.Create(DetectorProperties, XMaxPropertyId.MultiDetectorPositionInterlockType1InclusionMode);
        /// <summary>
        /// Unlike the others, this path starts from Segment_0 and names its child with a literal
        /// string beginning with a slash rather than an XMaxPropertyId. How PropertyPath.Create
        /// joins the two decides the final address.
        /// </summary>
        public static readonly PropertyPath EdMonitorData = PropertyPath.Create(Segment_0, "/EdMonitorData");
    }
}
