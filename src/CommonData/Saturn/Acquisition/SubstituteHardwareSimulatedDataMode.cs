using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition
{
    /// <summary>
    /// What simulated data replaces the hardware's data with, while substitution is on.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/acquisition")]
    public enum SubstituteHardwareSimulatedDataMode
    {
        [EnumMember]
        Synthetic,

        [EnumMember]
        Replay,
    }
}
