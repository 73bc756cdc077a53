/*
 * Defines the FSD acquisition service as a WCF duplex contract whose callbacks go through
 * IImagingNotify. It adds start and stop to the inherited pausable-acquisition and property-bag
 * operations.
 */
using System.ServiceModel;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd
{
    /// <summary>
    /// WCF gets extra serializable types by calling GetKnownTypes on FsdServiceKnownTypes.
    /// SessionMode.Required rejects bindings without sessions, so the callback channel stays tied
    /// to one client session.
    /// </summary>
    [ServiceContract(
        Name = "IFsdControl",
        Namespace = "http://labvendor.example/acquisition/saturn/fsd",
        CallbackContract = typeof(IImagingNotify),
        SessionMode = SessionMode.Required)]
    [ServiceKnownType("GetKnownTypes", typeof(FsdServiceKnownTypes))]
    public interface IFsdControl : ISaturnPausableAcquisitionControl, IPropertyBagContractWCF
    {
        #region Methods

        /// <summary>
        /// Start the acquisition.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(AcquisitionFault))]
        void StartAcquisition();

        /// <summary>
        /// Stop the acquisition.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AcquisitionFault))]
        [FaultContract(typeof(AcquisitionNotInProgressFault))]
        void StopAcquisition();

        #endregion
    }
}
