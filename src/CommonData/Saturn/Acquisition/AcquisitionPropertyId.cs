namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition
{
    /// <summary>
    /// Properties that every acquisition node's bag holds at its root; a name is its path.
    /// </summary>
    public enum AcquisitionPropertyId
    {
        State,
        AcquisitionState,
        AcquisitionStateFlags,
        RemainingTime,
        BufferedDataEnabled,
        HardwareSimulatedData,
        HardwareSimulatedDataEnabled,
        SubstituteHardwareSimulatedData,
        SubstituteHardwareSimulatedDataMode,
    }
}
