namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// What a scan component of the beam control is doing.
    /// </summary>
    public enum BeamControlStates
    {
        Idle,
        Scanning,
        Paused,
    }
}
