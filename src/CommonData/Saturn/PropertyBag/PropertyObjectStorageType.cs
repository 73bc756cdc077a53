using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    /// <summary>
    /// How an object of a property bag holds its data.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/propertybag")]
    public enum PropertyObjectStorageType
    {
        /// <summary>
        /// A value that is read and written.
        /// </summary>
        [EnumMember]
        Value,

        /// <summary>
        /// A node that holds other objects.
        /// </summary>
        [EnumMember]
        Set,

        /// <summary>
        /// Data that streams while an acquisition runs.
        /// </summary>
        [EnumMember]
        Streaming,

        /// <summary>
        /// A command that is executed.
        /// </summary>
        [EnumMember]
        Command,
    }
}
