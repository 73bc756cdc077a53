using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
    /// <summary>
    /// Which signal an ADC sample acquisition records.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/ed")]
    public enum EdAdcSampleSelectMode
    {
        [EnumMember]
        Ramp,

        [EnumMember]
        Filtered,
    }
}
