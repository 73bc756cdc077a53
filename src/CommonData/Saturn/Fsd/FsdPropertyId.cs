namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Fsd
{
    /// <summary>
    /// Properties of an FSD node's bag; a name is the last part of its path, at the root, under
    /// Input_i or under MathChannel.
    /// </summary>
    public enum FsdPropertyId
    {
        HardwareSimulatedData,
        AcqMode,
        AcquisitionMode,
        AdcCaptureTriggerSource,
        AdcCurrent,
        AdcSum,
        Adc_Sum,
        AllowedDigitalGain,
        AllowedDwell_us,
        AllowedInputs,
        AllowedPedestal,
        Dc_Offset,
        Denominator,
        DigitalGain,
        Dwell_Time_µs,
        Dwell_us,
        Enable,
        Gain,
        HardwareMaxPixelValue,
        Invert,
        Numerator,
        Pedestal,
        SensorLocation,
        SimulatedHeight,
        SimulatedWidth,
        Synchronization,
        SynchronizationMode,
    }
}
