namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.Scan
{
    /// <summary>
    /// Where a scan stops: at once, or when the frame in progress is complete.
    /// </summary>
    public enum ScanStopMode
    {
        Immediate,
        EndOfFrame,
    }
}
