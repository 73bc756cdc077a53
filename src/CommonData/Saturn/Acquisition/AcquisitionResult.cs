using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition
{
    /// <summary>
    /// How an acquisition ended; it travels as an int32.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/acquisition")]
    public enum AcquisitionResult
    {
        [EnumMember]
        Completed = 0,

        [EnumMember]
        Stopped = 1,
    }
}
