/*
 * Serializable record of a box known to box registration. The constructor sets its serial number
 * and product model once, and on deserialization the data contract serializer fills them through
 * their private setters.
 */
using System.Runtime.Serialization;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.SystemInformation;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.BoxRegistration
{
    /// <summary>
    /// A hardware box that the box registration manager knows of.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/management/boxregistration")]
    public class BoxInformation
    {
        public BoxInformation(string serialNumber, ProductModel productModel)
        {
            this.SerialNumber = serialNumber;
            this.ProductModel = productModel;
        }

        [DataMember]
        public string SerialNumber { get; private set; }

        [DataMember]
        public ProductModel ProductModel { get; private set; }
    }
}
