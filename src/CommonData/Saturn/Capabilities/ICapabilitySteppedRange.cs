namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    /// <summary>
    /// Accepts the values from Min to Max that lie a whole number of steps above Min.
    /// </summary>
    public interface ICapabilitySteppedRange<out T> : ICapabilityRange<T>
    {
        T Step { get; }
    }
}
