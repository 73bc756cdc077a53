using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition
{
    /// <summary>
    /// An acquisition request that the server could not carry out.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/acquisition")]
    public class AcquisitionFault
    {
    }
}
