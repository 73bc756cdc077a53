namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Fsd
{
    /// <summary>
    /// How FSD acquisitions are synchronised with the other imaging of the system.
    /// </summary>
    public enum FsdSynchronizationMode
    {
        Separate,
    }
}
