namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.SystemManager
{
    /// <summary>
    /// The kind of service that a device offers.
    /// </summary>
    public enum ServiceCategory
    {
        Saturn,
        OEMSim,
    }
}
