using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    /// <summary>
    /// The state of a component, such as a diagnostic test.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/componentmanagement")]
    public enum ComponentState
    {
        /// <summary>
        /// Not running: not yet started, stopped or finished.
        /// </summary>
        [EnumMember]
        Stopped,

        [EnumMember]
        Running,

        /// <summary>
        /// Ended: its resources are released and it cannot run again.
        /// </summary>
        [EnumMember]
        Ended,
    }
}
