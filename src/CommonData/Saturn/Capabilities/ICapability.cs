namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    /// <summary>
    /// Describes the values a property accepts.
    /// </summary>
    public interface ICapability
    {
    }
}
