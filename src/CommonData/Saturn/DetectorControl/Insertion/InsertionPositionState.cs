namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Insertion
{
    /// <summary>
    /// Whether the detector is outside (retracted) or inside (inserted) the X-ray cone.
    /// </summary>
    public enum InsertionPositionState
    {
        Unknown,
        Retracted,
        Inserted,
    }
}
