namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Fsd
{
    /// <summary>
    /// How an FSD node acquires: images continuously, or one pixel per input.
    /// </summary>
    public enum FsdAcquisitionMode
    {
        Cont,
        SinglePixel,
    }
}
