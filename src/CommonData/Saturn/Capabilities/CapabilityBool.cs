using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    /// <summary>
    /// Accepts true and false.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/capabilities")]
    public class CapabilityBool : ICapability
    {
    }
}
