using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    /// <summary>
    /// An object of a property bag with its value.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/propertybag")]
    public class PropertyObject
    {
        [DataMember]
        public PropertyPath FullPath { get; set; }

        /// <summary>
        /// Not a data member itself. It crosses the wire as the bytes of ValueData under the name
        /// "Value".
        /// </summary>
        public object Value { get; set; }

        [DataMember(Name = "Value")]
        private byte[] ValueData
        {
            // The value is serialized again on every read of this property.
            get { return Protocol.WCF.PropertyValueSerializer.Serialize(this.Value); }
            set { this.Value = Protocol.WCF.PropertyValueSerializer.Deserialize(value); }
        }
    }
}
