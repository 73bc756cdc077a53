/*
 * Defines the imaging acquisition service as a session-required WCF duplex contract with
 * IImagingNotify callbacks. It adds start and stop to the inherited pausable-acquisition and
 * property-bag operations.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
using System.ServiceModel;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging
{
    /// <summary>
    /// Declared faults reach clients as typed FaultException&lt;T&gt;: ValidationFault or
    /// AcquisitionFault from StartAcquisition, and AcquisitionFault or
    /// AcquisitionNotInProgressFault from StopAcquisition.
    /// </summary>
    [ServiceContract(
        Name = "IImagingControl",
        Namespace = "http://labvendor.example/acquisition/saturn/imaging",
        CallbackContract = typeof(IImagingNotify),
        SessionMode = SessionMode.Required)]
    [ServiceKnownType("GetKnownTypes", typeof(ImagingServiceKnownTypes))]
    public interface IImagingControl : ISaturnPausableAcquisitionControl, IPropertyBagContractWCF
    {
        #region Methods

        /// <summary>
        /// Starts the acquisition.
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
