namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock
{
    /// <summary>
    /// The state of an interlock; what each state restricts is told by
    /// <see cref="InterlockStateRestrictionInfo"/>.
    /// </summary>
    public enum InterlockState
    {
        Unknown,
        Released,
        Engaged,
    }
}
