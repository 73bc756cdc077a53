using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.SystemManager
{
    /// <summary>
    /// The state of the system's monitoring acquisition.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/management/systemmanager")]
    public class MonitoringAcquisitionState
    {
    }
}
