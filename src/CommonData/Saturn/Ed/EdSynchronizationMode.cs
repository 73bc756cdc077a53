using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
    /// <summary>
    /// How a segment's acquisition is timed: by its own clock or by an external signal.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/ed")]
    public enum EdSynchronizationMode
    {
        [EnumMember]
        Internal,

        [EnumMember]
        External,
    }
}
