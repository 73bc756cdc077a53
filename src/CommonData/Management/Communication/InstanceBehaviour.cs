namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    /// <summary>
    /// Whether ConnectionFactory makes a new connection object or hands on one that exists.
    /// </summary>
    public enum InstanceBehaviour
    {
        NewInstance,
    }
}
