namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector
{
    /// <summary>
    /// Names of the thermal properties under a detector's Detector node.
    /// </summary>
    public enum Detector
    {
        ExtendedOperatingModeEnable,
        OperatingMode,
        OperatingState,
        VacuumState,
        HasVacuumSensor,
        PresetSensorTemperature,
        ColdestSensorTemperature,
        ShutdownFlags,
        TemperatureProfileMode,
    }
}
