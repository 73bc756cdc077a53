namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Operation
{
    /// <summary>
    /// The mode a detector is asked to run in.
    /// </summary>
    public enum OperatingMode
    {
        Standby,
        Automatic,
    }
}
