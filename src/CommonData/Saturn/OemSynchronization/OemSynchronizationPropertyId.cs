namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization
{
    /// <summary>
    /// Properties of an OEM synchronization node's bag, each at the root under its own name.
    /// </summary>
    public enum OemSynchronizationPropertyId
    {
        State,
        Mode,
        Throttle,
        ThrottleEnable,
        TimePerPixel_us,
        TimeSyncToPixelStart_us,
        Diagnostic_FrameCount,
        Diagnostic_LineCount,
        Diagnostic_PixelCount,
    }
}
