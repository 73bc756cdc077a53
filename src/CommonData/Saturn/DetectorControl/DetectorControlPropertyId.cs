namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl
{
    /// <summary>
    /// Properties of a detector control node; a name is the last part of its path, at the root or
    /// under Insertion or Tilt.
    /// </summary>
    public enum DetectorControlPropertyId
    {
        HandsetPaired,
        DetectorDrivenByXbot,
        InsertionSupported,
        TiltSupported,
        HomingSupported,
        IsHomingAvailable,
        Homed,
        MovementState,
        MovementActivity,
    }
}
