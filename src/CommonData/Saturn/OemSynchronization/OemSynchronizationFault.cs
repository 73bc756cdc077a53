using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization
{
    /// <summary>
    /// An OEM synchronization request that the server could not carry out.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/oemsynchronization")]
    public class OemSynchronizationFault
    {
    }
}
