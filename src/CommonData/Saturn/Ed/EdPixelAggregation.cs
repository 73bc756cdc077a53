using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
    /// <summary>
    /// Whether the events of a frame are aggregated into one pixel.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/ed")]
    public enum EdPixelAggregation
    {
        [EnumMember]
        None,

        [EnumMember]
        Frame,
    }
}
