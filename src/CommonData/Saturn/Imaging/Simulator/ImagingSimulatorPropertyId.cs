namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging.Simulator
{
    /// <summary>
    /// Properties of the imaging simulator in an imaging node's bag; a name is its path.
    /// </summary>
    public enum ImagingSimulatorPropertyId
    {
        DriftRate_X,
        DriftRate_Y,
        ImagePattern,
        Noise,
        Scale,
    }
}
