using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
    /// <summary>
    /// The energy range that a segment's spectrum covers.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/ed")]
    public enum EdEnergyRange
    {
        [EnumMember]
        Range10keV,

        [EnumMember]
        Range20keV,

        [EnumMember]
        Range40keV,
    }
}
