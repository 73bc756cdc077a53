/*
 * Members are listed alphabetically with implicit values from 0, so adding one anywhere but the
 * end renumbers those after it wherever values are kept as numbers.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Xact
{
    /// <summary>
    /// Properties of an X-ACT detector; a name is the last part of its path under DetectorProperties.
    /// </summary>
    public enum XActPropertyId
    {
        BackVoltage,
        /// <summary>
        /// BackVoltage, HVVoltage, Ring1Voltage, RingNVoltage and SubstrateVoltage each have an
        /// Offset member with the same stem.
        /// </summary>
        BackVoltageOffset,
        BoardTemperature,
        ExtendedOperatingModeEnable,
        HVVoltage,
        HVVoltageOffset,
        N24VVoltage,
        P24VVoltage,
        P2V5RefVoltage,
        PostResult,
        /// <summary>
        /// Preset members share their stem with another member, as PresetPrimaryTemperature does
        /// with PrimaryTemperature.
        /// </summary>
        PresetBackVoltage,
        PresetHVVoltage,
        PresetPrimaryTemperature,
        PresetPrimaryVoltage,
        PresetRing1Voltage,
        PresetRingNVoltage,
        PresetSecondaryTemperature,
        PresetSecondaryVoltage,
        PresetSubstrateVoltage,
        Pressure,
        PressureSensorEnable,
        PrimaryCurrent,
        PrimaryTemperature,
        PrimaryVoltage,
        ProcessorId,
        RestoreRate,
        Ring1Voltage,
        Ring1VoltageOffset,
        RingNVoltage,
        RingNVoltageOffset,
        SecondaryCurrent,
        SecondaryTemperature,
        SecondaryVoltage,
        ShutdownFlags,
        SoftwareVersion,
        SubstrateVoltage,
        SubstrateVoltageOffset,
    }
}
