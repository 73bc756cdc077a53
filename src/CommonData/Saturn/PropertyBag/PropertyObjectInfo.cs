using System.Runtime.Serialization;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    /// <summary>
    /// What a property bag tells about one of its objects.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/propertybag")]
    public class PropertyObjectInfo
    {
        [DataMember]
        public PropertyPath FullPath { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string Units { get; set; }

        [DataMember]
        public string FormatString { get; set; }

        /// <summary>
        /// The full name of the value's type, such as "System.Double".
        /// </summary>
        [DataMember]
        public string ObjectDataType { get; set; }

        [DataMember]
        public PropertyObjectStorageType RetrivalType { get; set; }

        /// <summary>
        /// The values the object accepts, or null.
        /// </summary>
        public ICapability Capability { get; set; }

        /// <summary>
        /// The capability on the wire: it keeps its own type, which the contract cannot name.
        /// </summary>
        [DataMember(Name = "Capability")]
        private byte[] CapabilityData
        {
            get { return PropertyValueSerializer.Serialize(this.Capability); }
            set { this.Capability = (ICapability)PropertyValueSerializer.Deserialize(value); }
        }
    }
}
