namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.PropertyAccess
{
    /// <summary>
    /// The capabilities of a device.
    /// </summary>
    public interface IDeviceCapabilities
    {
    }
}
