namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization
{
    /// <summary>
    /// Whether the OEM module is idle or scanning in step with the synchronization signal.
    /// </summary>
    public enum OemSynchronizationStates
    {
        Idle,
        Scanning,
    }
}
