namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging.Simulator
{
    /// <summary>
    /// The picture the imaging simulator produces.
    /// </summary>
    public enum ImagingSimulatorImagePattern
    {
        Gradient,
        Flat,
    }
}
