using System;
using System.ServiceModel;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF
{
    /// <summary>
    /// The property bag of a server session. Values travel as <see cref="PropertyValueSerializer"/>
    /// encodes them. A session receives the changes of every object, its own writes included, from
    /// its first call on.
    /// </summary>
    [ServiceContract(Namespace = "http://contracts.example/acquisition/saturn/propertybag",
                     CallbackContract = typeof(IPropertyBagCallbackContractWCF),
                     SessionMode = SessionMode.Required)]
    public interface IPropertyBagContractWCF
    {
        /// <summary>
        /// The metadata of every object of the tree.
        /// </summary>
        [OperationContract]
        PropertyObjectInfo[] GetPropertyObjectInformation();

        /// <summary>
        /// The encoded value, or null when there is no such object.
        /// </summary>
        [OperationContract]
        byte[] GetPropertyValue(PropertyPath path);

        /// <summary>
        /// Empty results when the value was written, the reasons when it was refused, null when
        /// there is no such object.
        /// </summary>
        [OperationContract]
        ValidationResults SetPropertyValue(PropertyPath path, byte[] value);

        /// <summary>
        /// False when there is no such object.
        /// </summary>
        [OperationContract]
        bool ExecutePropertyObject(PropertyPath path, byte[] parameter);

        /// <summary>
        /// Writes all values or, with the reasons in the results, none.
        /// </summary>
        [OperationContract]
        ValidationResults SetPropertyWriteCollection(PropertyObjectIdValuePair[] items, string caller, Guid transactionId);
    }
}
