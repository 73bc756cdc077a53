namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Tilt
{
    /// <summary>
    /// Properties under the Tilt node of a detector control node.
    /// </summary>
    public enum TiltPropertyId
    {
        IsNativePositionAvailable,
        Elevation,
        Angle,
        State,
        MinimumStepSize,
        SoftStopLower,
        SoftStopUpper,
    }
}
