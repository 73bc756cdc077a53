using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
    /// <summary>
    /// The kind of detector attached to the ED node.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/ed")]
    public enum EdDetectorType
    {
        [EnumMember]
        Invalid,

        [EnumMember]
        NotDetected,

        [EnumMember]
        XCeed,

        [EnumMember]
        NPICeed,

        [EnumMember]
        XMax,

        [EnumMember]
        Athena,
    }
}
