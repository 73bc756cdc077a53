namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging
{
    /// <summary>
    /// Whether an imaging input mixes its image with the other inputs.
    /// </summary>
    public enum ImageMixingSelect
    {
        Off,
        Mix,
    }
}
