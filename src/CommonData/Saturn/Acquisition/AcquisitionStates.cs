using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition
{
    /// <summary>
    /// What an acquisition node is doing.
    /// </summary>
    [Flags]
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/acquisition")]
    public enum AcquisitionStates
    {
        [EnumMember]
        None = 0,

        /// <summary>
        /// An acquisition runs.
        /// </summary>
        [EnumMember]
        Acquiring = 1,

        /// <summary>
        /// The signal source of the node is being acquired from.
        /// </summary>
        [EnumMember]
        SourceAcquiring = 2,
    }
}
