namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization
{
    /// <summary>
    /// How the OEM module follows the scan: by the raster of whole frames, or pixel by pixel on
    /// the synchronization signal.
    /// </summary>
    public enum OemSynchronizationMode
    {
        Raster,
        Pixel,
    }
}
