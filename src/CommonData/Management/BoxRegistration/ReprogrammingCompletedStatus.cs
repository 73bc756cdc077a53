using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.BoxRegistration
{
    /// <summary>
    /// The end of a box's reprogramming.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/management/boxregistration")]
    public class ReprogrammingCompletedStatus
    {
    }
}
