namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector
{
    /// <summary>
    /// The temperature profile a detector cools to.
    /// </summary>
    public enum TemperatureProfileMode
    {
        Unknown,
        Standard,
        LowNoise,
    }
}
