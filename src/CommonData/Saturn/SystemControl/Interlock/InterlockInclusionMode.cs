using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock
{
    /// <summary>
    /// Whether a detector takes part in an interlock.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/systemcontrol/interlock")]
    public enum InterlockInclusionMode
    {
        [EnumMember]
        Inclusion_Unknown,
    }
}
