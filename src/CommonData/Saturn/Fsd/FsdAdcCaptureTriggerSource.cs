namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Fsd
{
    /// <summary>
    /// What starts the capture of an FSD ADC value.
    /// </summary>
    public enum FsdAdcCaptureTriggerSource
    {
        Internal,
        External,
    }
}
