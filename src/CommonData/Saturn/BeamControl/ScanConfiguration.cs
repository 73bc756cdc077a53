namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// Which scans are set up on the beam control: none, the primary scan, or the primary scan
    /// with a secondary scan between its frames.
    /// </summary>
    public enum ScanConfiguration
    {
        None,
        Primary,
        PrimaryAndSecondary,
    }
}
