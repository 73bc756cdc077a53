namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl
{
    /// <summary>
    /// What an axis of the detector (insertion or tilt) is doing.
    /// </summary>
    public enum MovementActivity
    {
        Idle,
        Stopped,
        Moving,
        Decontaminating,
        Homing,
        EnteringService,
        MovingToLimitSwitchInPositiveDirection,
        MovingToLimitSwitchInNegativeDirection,
        MovingToLimitSwitchInNegativeDirectionForHoming,
        Indeterminate,
        Unknown,
    }
}
