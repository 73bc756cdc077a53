namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
    /// <summary>
    /// The capabilities of an ED node's properties.
    /// </summary>
    public interface IEdCapabilityCache
    {
    }
}
