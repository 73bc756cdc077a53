using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
    /// <summary>
    /// Whether a segment acquires one spectrum or one spectrum per pixel of a map.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/ed")]
    public enum EdAcquisitionMode
    {
        [EnumMember]
        Spectrum,

        [EnumMember]
        Map,
    }
}
