using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
    /// <summary>
    /// How a running acquisition ends: at once, or once the current frame is complete.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/ed")]
    public enum EdStopMode
    {
        [EnumMember]
        Immediate,

        [EnumMember]
        EndOfFrame,
    }
}
