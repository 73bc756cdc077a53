namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector
{
    /// <summary>
    /// Properties that every kind of ED detector has under its detector node.
    /// </summary>
    public enum DetectorPropertyId
    {
        OperatingState,
        VacuumState,
        OperatingMode,
        Windowless,
    }
}
