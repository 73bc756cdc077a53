/*
 * String keys for the readings, presets and identity values that an X-Max detector publishes, each
 * spelled exactly like its constant's name. They are sorted in ordinal, case-sensitive order,
 * which puts HVVoltage before HardwareRevision. Every Preset name, minus its prefix, is a reading
 * name here, for example PresetPeltierVoltage and PeltierVoltage.
 */
namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.Ed
{
    /// <summary>
    /// Names under which an X-Max detector publishes its readings and presets.
    /// </summary>
    public static class XMaxDetectorPropertyNames
    {
        public const string BackBoardTemperature = "BackBoardTemperature";
        public const string BackVoltage = "BackVoltage";
        public const string DetectorDeltaTemperature = "DetectorDeltaTemperature";
        public const string DetectorTemperature = "DetectorTemperature";
        public const string FirmwareRevision = "FirmwareRevision";
        public const string FrontBoardHardwareRevision = "FrontBoardHardwareRevision";
        public const string FrontBoardP2V5Ref = "FrontBoardP2V5Ref";
        public const string FrontBoardTemperature = "FrontBoardTemperature";
        public const string HVVoltage = "HVVoltage";
        public const string HardwareRevision = "HardwareRevision";
        /// <summary>
        /// N24V, N5V, P24V, P5V and P5VA share their rail part with a POWER_..._MIN/MAX pair in
        /// XMaxDetectorHealthCheckLimits, whose bounds for the unregulated 24 V rails are named RAW
        /// rather than Unregulated.
        /// </summary>
        public const string N24V = "N24V";
        public const string N24VUnregulated = "N24VUnregulated";
        public const string N5V = "N5V";
        public const string P24V = "P24V";
        public const string P24VUnregulated = "P24VUnregulated";
        public const string P5V = "P5V";
        public const string P5VA = "P5VA";
        public const string PeltierCurrent = "PeltierCurrent";
        public const string PeltierPower = "PeltierPower";
        public const string PeltierVoltage = "PeltierVoltage";
        public const string PostResult = "PostResult";
        public const string PostResultExplanation = "PostResultExplanation";
        public const string PresetBackVoltage = "PresetBackVoltage";
        public const string PresetDetectorTemperature = "PresetDetectorTemperature";
        public const string PresetHVVoltage = "PresetHVVoltage";
        public const string PresetPeltierVoltage = "PresetPeltierVoltage";
        public const string PresetRing1Voltage = "PresetRing1Voltage";
        public const string PresetRingNVoltage = "PresetRingNVoltage";
        public const string PresetSubstrateVoltage = "PresetSubstrateVoltage";
        public const string ProcessorType = "ProcessorType";
        public const string ProcessorVersion = "ProcessorVersion";
        public const string RestoreRate = "RestoreRate";
        public const string Ring1Voltage = "Ring1Voltage";
        public const string RingNVoltage = "RingNVoltage";
        /// <summary>
        /// ShutdownReasons sits beside ShutdownFlags; the X-ACT names have only ShutdownFlags.
        /// </summary>
        public const string ShutdownFlags = "ShutdownFlags";
        public const string ShutdownReasons = "ShutdownReasons";
        /// <summary>
        /// The eight names from here to SlideStatistics share the Slide prefix, and four of them
        /// name supply rails: P11V, P24V, P2V5Ref and P5V.
        /// </summary>
        public const string SlideActivity = "SlideActivity";
        public const string SlideCurrent = "SlideCurrent";
        public const string SlideP11V = "SlideP11V";
        public const string SlideP24V = "SlideP24V";
        public const string SlideP2V5Ref = "SlideP2V5Ref";
        public const string SlideP5V = "SlideP5V";
        public const string SlidePositionState = "SlidePositionState";
        public const string SlideStatistics = "SlideStatistics";
        public const string SubstrateVoltage = "SubstrateVoltage";
    }
}
