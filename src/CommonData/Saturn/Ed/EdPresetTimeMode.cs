using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
    /// <summary>
    /// What the preset time of a segment counts; with None the acquisition runs until it is stopped.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/ed")]
    public enum EdPresetTimeMode
    {
        [EnumMember]
        None,

        [EnumMember]
        LiveTime,

        [EnumMember]
        RealTime,
    }
}
