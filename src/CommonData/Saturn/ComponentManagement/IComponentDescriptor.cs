namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    /// <summary>
    /// Describes a component of the server.
    /// </summary>
    public interface IComponentDescriptor
    {
    }
}
