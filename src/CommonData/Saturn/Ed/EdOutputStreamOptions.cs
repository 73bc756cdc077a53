using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed
{
    /// <summary>
    /// The form of the spectrum data that a segment streams: single events or a binned spectrum.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/ed")]
    public enum EdOutputStreamOptions
    {
        [EnumMember]
        Events,

        [EnumMember]
        BinnedSpectrum,
    }
}
