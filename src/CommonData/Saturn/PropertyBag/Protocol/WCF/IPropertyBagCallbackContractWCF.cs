using System.ServiceModel;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF
{
    /// <summary>
    /// The property bag's notices from the server to a client session.
    /// </summary>
    [ServiceContract(Namespace = "http://contracts.example/acquisition/saturn/propertybag")]
    public interface IPropertyBagCallbackContractWCF
    {
        /// <summary>
        /// A batch of changes, as <see cref="PropertyValueSerializer.SerializeEvents"/> writes it.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void PropertyBagEvent(string newEvents);
    }
}
