using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
    /// <summary>
    /// How often an ADC sample acquisition samples.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/ed")]
    public enum EdAdcSamplePeriod
    {
        [EnumMember]
        Period50ns,

        [EnumMember]
        Period100ns,

        [EnumMember]
        Period200ns,
    }
}
