using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    /// <summary>
    /// The version of a component.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/componentmanagement")]
    public class VersionData
    {
    }
}
