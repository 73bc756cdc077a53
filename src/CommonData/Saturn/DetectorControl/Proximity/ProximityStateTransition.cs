namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Proximity
{
    /// <summary>
    /// How a proximity alert ends: when cleared, or by itself when the sensor no longer sees
    /// anything.
    /// </summary>
    public enum ProximityStateTransition
    {
        Latched,
        Automatic,
    }
}
