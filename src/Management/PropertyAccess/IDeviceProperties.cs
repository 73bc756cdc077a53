namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.PropertyAccess
{
    /// <summary>
    /// The published properties of a device.
    /// </summary>
    public interface IDeviceProperties
    {
    }
}
