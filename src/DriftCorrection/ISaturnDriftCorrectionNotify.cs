/*
 * Defines the callback contract the drift-correction service uses to notify clients. It combines
 * imaging, pausable-acquisition, server, property-bag and beam-control notifications with one
 * drift-specific message.
 */
using System.ServiceModel;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DriftCorrection
{
    [ServiceContract(
        Name = "ISaturnDriftCorrectionNotify",
        Namespace = "http://labvendor.example/acquisition/saturn/driftcorrection"
    )]
    public interface ISaturnDriftCorrectionNotify : IImagingNotify, ISaturnPausableAcquisitionNotify, ISaturnServerNotify, IPropertyBagCallbackContractWCF, IBeamControlNotify
    {
        #region Methods

        /// <summary>
        /// One-way, so the service sends the offset-applied state without waiting for a reply from
        /// the client.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OffsetApplied(OffsetAppliedState offsetAppliedState);

        #endregion
    }
}
