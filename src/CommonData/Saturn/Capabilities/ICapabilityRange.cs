namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    /// <summary>
    /// Accepts the values from Min to Max.
    /// </summary>
    public interface ICapabilityRange<out T> : ICapability
    {
        T Min { get; }

        T Max { get; }
    }
}
