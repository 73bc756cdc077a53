/*
 * Data contract for one device service: its device id, category and address, as the system manager
 * lists and announces them. It compares by value, so two instances read from separate messages can
 * be matched.
 */
using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Management.SystemManager
{
    /// <summary>
    /// A device's service and where it is reached. Equal when all three parts are equal.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/management/systemmanager")]
    public class ServiceInformation
    {
        public ServiceInformation(string deviceId, ServiceCategory serviceCategoryExt, Uri uri)
        {
            this.DeviceId = deviceId;
            this.ServiceCategoryExt = serviceCategoryExt;
            this.Uri = uri;
        }

        /// <summary>
        /// The constructor is not run on deserialization, so the serializer fills these members
        /// through their private setters.
        /// </summary>
        [DataMember]
        public string DeviceId { get; private set; }

        [DataMember]
        public ServiceCategory ServiceCategoryExt { get; private set; }

        [DataMember]
        public Uri Uri { get; private set; }

        /// <summary>
        /// object.Equals(left, right) gives true for two nulls and false for a single null before
        /// it calls Equals, so == never throws on null.
        /// </summary>
        public static bool operator ==(ServiceInformation left, ServiceInformation right) => Equals(left, right);

        public static bool operator !=(ServiceInformation left, ServiceInformation right) => !Equals(left, right);

        public override bool Equals(object obj)
        {
            return obj is ServiceInformation other && other.DeviceId == this.DeviceId && other.ServiceCategoryExt == this.ServiceCategoryExt && other.Uri == this.Uri;
        }

        /// <summary>
        /// Uri is left out of the hash, which still agrees with Equals; a null DeviceId hashes like
        /// the empty string.
        /// </summary>
        public override int GetHashCode() => (this.DeviceId ?? string.Empty).GetHashCode() ^ this.ServiceCategoryExt.GetHashCode();
    }
}
