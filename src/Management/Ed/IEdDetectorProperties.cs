namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.Ed
{
    /// <summary>
    /// The published properties of an ED detector.
    /// </summary>
    public interface IEdDetectorProperties
    {
    }
}
