/*
 * Members take implicit values from 0 in their listed alphabetical order, so inserting one
 * anywhere but the end renumbers every later member wherever values are stored or sent as numbers.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Athena
{
    /// <summary>
    /// Properties of an Athena detector; a name is the last part of its path under DetectorProperties.
    /// </summary>
    public enum AthenaPropertyId
    {
        BackBoardAmbientTemperature,
        BackBoardId,
        BackBoardTemperature,
        BackVoltage,
        FirmwareVersion,
        FrontBoardHardwareRevision,
        FrontBoardId,
        FrontBoardP3V3,
        FrontBoardTemperature,
        HardwareRevision,
        /// <summary>
        /// HealthCheckLimit&lt;TId&gt; can hold one limit keyed by an id of this enum.
        /// </summary>
        HealthCheckLimits,
        IsolatedN10V,
        IsolatedN6V,
        IsolatedP3V3,
        IsolatedP5V,
        IsolatedP6V,
        N200V,
        P24V,
        P3V3,
        P5V,
        PeltierCurrent,
        PeltierVoltage,
        PostResult,
        PostResultExplanation,
        /// <summary>
        /// Each Preset member shares its stem with another member, as PresetBackVoltage does with
        /// BackVoltage.
        /// </summary>
        PresetBackVoltage,
        PresetRing1Voltage,
        PresetRingNVoltage,
        PresetSensorTemperature,
        PresetSubstrateVoltage,
        Ring1Voltage,
        RingNVoltage,
        SensorTemperature,
        ShutdownFlags,
        ShutdownReasons,
        SubstrateVoltage,
        VoltageReferenceVoltage,
    }
}
