namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock
{
    /// <summary>
    /// Interlock properties, under the Interlock node (State or Status, Type, StateRestrictions or
    /// InterlockStateRestrictions) or at the root (InterlockState, InterlockStateRestrictions).
    /// </summary>
    public enum InterlockPropertyId
    {
        State,
        Status,
        Type,
        StateRestrictions,
        InterlockStateRestrictions,
        InterlockState,
    }
}
