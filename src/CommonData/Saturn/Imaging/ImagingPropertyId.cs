namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging
{
    /// <summary>
    /// Properties of an imaging node's bag; a name is the last part of its path, at the root or
    /// under Input_i.
    /// </summary>
    public enum ImagingPropertyId
    {
        AllowedPixelDwellImaging_us,
        Attenuation,
        DelayEnable,
        DelayEnable_us,
        DigitalGain,
        DigitalOffset,
        Dwell_Microseconds,
        ElectronicGainCompensationFactor,
        ElectronicGainCompensationSupported,
        Enable,
        ImageEnabled,
        ImageInputVoltageGroup,
        ImageMixingSelect,
        ImageMixingSupported,
        ImagerDwell_us,
        ImagingInputCount,
        ImagingInputSettings,
        InputConfigurationInconsistent,
        InputVoltages,
        Invert,
        MaxSimultaneousInputs,
        OffsetVoltage,
        PropInputDelay,
        PropInputDigitalGain,
        PropInputDigitalOffset,
        PropInputElectronicCompensationGroup,
        PropInputOffset,
        PropInputSettings,
        PropVoltageLimits,
        TargetComponentInfo,
    }
}
