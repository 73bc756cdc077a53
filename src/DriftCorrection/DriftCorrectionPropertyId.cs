/*
 * Enumerates the property-bag keys of the drift-correction service. Each is a WCF data-contract
 * enum member, and every member except Unknown carries a Property attribute that gives its display
 * string and value type.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.SystemManager;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DriftCorrection
{
    /// <summary>
    /// Name and Namespace fix this enum's wire identity, so renaming the C# type does not change
    /// what clients see. Members without EnumMember would not be serializable.
    /// </summary>
    [DataContract(Name = "DriftCorrectionPropertyId", Namespace = "http://labvendor.example/saturn/driftcorrection")]
    public enum DriftCorrectionPropertyId
    {
        /// <summary>
        /// Unknown property
        /// </summary>
        [EnumMember]
        Unknown = 0,

        /// <summary>
        /// Service Info for the currently selected ScanDevice
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Active scan device service information", ValueType = typeof(ServiceInformation))]
        ActiveScanDeviceServiceInformation = 1,

        /// <summary>
        /// selected ImageDevice
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Selected Imaging device id", ValueType = typeof(string))]
        ImageDevice = 2,

        /// <summary>
        /// available ImageDevices
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Available imaging devices", ValueType = typeof(Collection<ServiceInformation>))]
        ImageDevices = 3
    }

}
