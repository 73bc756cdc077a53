using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    /// <summary>
    /// Information about the system.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/componentmanagement")]
    public class SystemInformationData
    {
    }
}
