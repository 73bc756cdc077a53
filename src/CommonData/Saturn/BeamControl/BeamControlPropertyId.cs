namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// Properties of a beam control node's bag, each at the root under its own name.
    /// </summary>
    public enum BeamControlPropertyId
    {
        BeamControlState_Primary,
        BeamControlState_Secondary,
        ScanConfiguration,
        ExternalControl,
        ExternalMainsSyncSignalDetected,
        MainsSyncMode,
        MappingPixelSyncOutEnable,
        ScanAreaVoltages,
        ScanVoltageLimits,
        TargetComponentInfo,
        ConnectedTargetComponentInfo,
        ChordStartPause_us,
        Dwell_us,
        RunUpPixels,
        BeamOffsetSettings,
        BeamOffsetState,
        DriftCorrectionOffset,
    }
}
