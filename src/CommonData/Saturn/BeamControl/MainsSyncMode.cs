namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// What the start of each scan line waits for: nothing, the mains phase measured inside the
    /// unit, or an external mains sync signal.
    /// </summary>
    public enum MainsSyncMode
    {
        Off,
        Internal,
        External,
    }
}
