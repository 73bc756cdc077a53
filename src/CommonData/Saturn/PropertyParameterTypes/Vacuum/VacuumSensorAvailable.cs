namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Vacuum
{
    /// <summary>
    /// Whether a detector has a vacuum sensor.
    /// </summary>
    public enum VacuumSensorAvailable
    {
        NotAvailable,
        Available,
    }
}
