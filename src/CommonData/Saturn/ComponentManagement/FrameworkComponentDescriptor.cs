using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    /// <summary>
    /// Describes a framework component.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/componentmanagement")]
    public class FrameworkComponentDescriptor
    {
    }
}
