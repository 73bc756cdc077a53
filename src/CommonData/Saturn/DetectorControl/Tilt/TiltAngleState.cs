namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Tilt
{
    /// <summary>
    /// Where the tilt angle stands against its soft stops.
    /// </summary>
    public enum TiltAngleState
    {
        Unknown,
        WithinSoftStops,
        AtLowerSoftStop,
        AtUpperSoftStop,
    }
}
