namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Insertion
{
    /// <summary>
    /// Properties under the Insertion node of a detector control node.
    /// </summary>
    public enum InsertionPropertyId
    {
        AbsolutePositionSupported,
        Position,
        ZeroOffsetFromTiltPoint,
        PositionState,
        MinStepSize,
        ReferencePosition,
    }
}
