using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition
{
    /// <summary>
    /// A request that needs a running acquisition came when none was running.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/acquisition")]
    public class AcquisitionNotInProgressFault
    {
    }
}
