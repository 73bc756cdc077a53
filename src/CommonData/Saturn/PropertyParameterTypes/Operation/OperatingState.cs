namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Operation
{
    /// <summary>
    /// What a detector's cooling is doing.
    /// </summary>
    public enum OperatingState
    {
        Standby,
        Cooling,
        Ready,
        WarmingUp,
    }
}
