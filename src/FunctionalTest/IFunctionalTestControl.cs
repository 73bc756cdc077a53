/*
 * Defines the functional-test WCF duplex contract, which adds a reload-from-server command to the
 * server-control and property-bag operations.
 */
using System.ServiceModel;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.FunctionalTest
{
    /// <summary>
    /// No ServiceKnownType is declared, so serialization relies on the types that can be inferred
    /// from the operation signatures.
    /// </summary>
    [ServiceContract(
        Name = "IFunctionalTestControl",
        Namespace = "http://labvendor.example/acquisition/saturn/functionaltest",
        CallbackContract = typeof(IFunctionalTestNotify),
        SessionMode = SessionMode.Required)]
    public interface IFunctionalTestControl : ISaturnServerControl, IPropertyBagContractWCF
    {
        /// <summary>
        /// Tells the functional test to reload itself from the server.
        /// </summary>
        [OperationContract]
        void ReloadFromServer();
    }
}
