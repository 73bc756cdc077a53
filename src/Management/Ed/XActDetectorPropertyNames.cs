/*
 * String keys for the readings, settings and presets that an X-ACT detector publishes; each
 * constant's value is spelled exactly like its own name, so nameof(...) and the constant give the
 * same text. The names are sorted in ordinal (case-sensitive) order. Several of them, such as
 * HVVoltage, PostResult and ShutdownFlags, are the same strings as in XMaxDetectorPropertyNames,
 * so the text alone does not tell which detector type a value came from.
 */
namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.Ed
{
    /// <summary>
    /// Names under which an X-ACT detector publishes its readings and presets.
    /// </summary>
    public static class XActDetectorPropertyNames
    {
        public const string BackVoltage = "BackVoltage";
        /// <summary>
        /// Five readings have an Offset name beside them: BackVoltage, HVVoltage, Ring1Voltage,
        /// RingNVoltage and SubstrateVoltage.
        /// </summary>
        public const string BackVoltageOffset = "BackVoltageOffset";
        public const string BoardTemperature1 = "BoardTemperature1";
        public const string BoardTemperature2 = "BoardTemperature2";
        public const string ExtendedOperatingModeEnable = "ExtendedOperatingModeEnable";
        public const string HVVoltage = "HVVoltage";
        public const string HVVoltageOffset = "HVVoltageOffset";
        public const string N24VVoltage = "N24VVoltage";
        public const string P24VVoltage = "P24VVoltage";
        public const string P2V5RefVoltage = "P2V5RefVoltage";
        public const string PostResult = "PostResult";
        /// <summary>
        /// Each of the nine Preset names, with the prefix removed, is a reading name in this class,
        /// for example PresetHVVoltage and HVVoltage; such a pair fits the property name and
        /// associated preset name of a PropertyIdentifier.
        /// </summary>
        public const string PresetBackVoltage = "PresetBackVoltage";
        public const string PresetHVVoltage = "PresetHVVoltage";
        public const string PresetPrimaryTemperature = "PresetPrimaryTemperature";
        public const string PresetPrimaryVoltage = "PresetPrimaryVoltage";
        public const string PresetRing1Voltage = "PresetRing1Voltage";
        public const string PresetRingNVoltage = "PresetRingNVoltage";
        public const string PresetSecondaryTemperature = "PresetSecondaryTemperature";
        public const string PresetSecondaryVoltage = "PresetSecondaryVoltage";
        public const string PresetSubstrateVoltage = "PresetSubstrateVoltage";
        public const string Pressure = "Pressure";
        public const string PressureSensorEnable = "PressureSensorEnable";
        public const string PrimaryCurrent = "PrimaryCurrent";
        public const string PrimaryPower = "PrimaryPower";
        public const string PrimaryTemperature = "PrimaryTemperature";
        public const string PrimaryVoltage = "PrimaryVoltage";
        public const string ProcessorId = "ProcessorId";
        public const string RestoreRate = "RestoreRate";
        public const string Ring1Voltage = "Ring1Voltage";
        public const string Ring1VoltageOffset = "Ring1VoltageOffset";
        public const string RingNVoltage = "RingNVoltage";
        public const string RingNVoltageOffset = "RingNVoltageOffset";
        public const string SecondaryCurrent = "SecondaryCurrent";
        public const string SecondaryPower = "SecondaryPower";
        public const string SecondaryTemperature = "SecondaryTemperature";
        public const string SecondaryVoltage = "SecondaryVoltage";
        public const string ShutdownFlags = "ShutdownFlags";
        public const string SoftwareVersion = "SoftwareVersion";
        public const string SubstrateVoltage = "SubstrateVoltage";
        public const string SubstrateVoltageOffset = "SubstrateVoltageOffset";
    }
}
