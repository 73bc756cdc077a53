using System.ServiceModel;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using System.Windows;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DriftCorrection
{
    /// <summary>
    /// Session-based WCF contract for drift correction. It combines acquisition, beam control and
    /// server control. Call SetTrackScanVoltages and SetupScan before StartAcquisition.
    /// StopAcquisition faults if no acquisition is in progress.
    /// </summary>
    [ServiceContract(
        Name = "ISaturnDriftCorrectionControl",
        Namespace = "http://labvendor.example/acquisition/saturn/driftcorrection",
        CallbackContract = typeof(ISaturnDriftCorrectionNotify),
        SessionMode = SessionMode.Required)]
    [ServiceKnownType("GetKnownTypes", typeof(SaturnDriftCorrectionServiceKnownTypes))]
    public interface ISaturnDriftCorrectionControl : ISaturnImageAcquisitionCallbackContract, ISaturnAcquisitionControl, ISaturnServerControl, ISaturnBeamControlCallbackContract, IPropertyBagContractWCF
    {
        #region Methods

        /// <summary>
        /// Set the scan voltage values to be used when scanning during track feature.
        /// </summary>
        /// <param name="scanAreaVoltages">The max/min voltages to use when scanning on the track area.</param>
        /// <param name="scanVoltageLimits">The FPGA voltage limits ("clipping limits") to use for the scan during track feature.</param>
        [OperationContract]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(AcquisitionFault))]
        void SetTrackScanVoltages(ScanAreaVoltages scanAreaVoltages, ScanVoltageLimits scanVoltageLimits);

        /// <summary>
        /// Set up the beam control for the acquisition.
        /// </summary>
        /// <param name="scanObjectCollection"></param>
        /// <param name="numberOfScanFrames"></param>
        /// <param name="pixelSize"></param>
        [OperationContract]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(AcquisitionFault))]
        void SetupScan(IScanObjectCollection scanObjectCollection, int numberOfScanFrames, Size pixelSize);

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
