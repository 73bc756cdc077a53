using System.Runtime.Serialization;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection
{
    /// <summary>
    /// The path of an object and a value for it.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/propertybag")]
    public class PropertyObjectIdValuePair
    {
        public PropertyObjectIdValuePair(PropertyPath path, object value)
        {
            this.Path = path;
            this.Value = value;
        }

        [DataMember]
        public PropertyPath Path { get; private set; }

        public object Value { get; private set; }

        /// <summary>
        /// The value on the wire: it keeps its own type, which the contract cannot name.
        /// </summary>
        [DataMember(Name = "Value")]
        private byte[] ValueData
        {
            get { return PropertyValueSerializer.Serialize(this.Value); }
            set { this.Value = PropertyValueSerializer.Deserialize(value); }
        }
    }
}
