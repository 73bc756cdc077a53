namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock
{
    /// <summary>
    /// The kind of interlock a controller provides.
    /// </summary>
    public enum InterlockType
    {
        None,
        Full,
    }
}
