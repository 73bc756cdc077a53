namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl
{
    #region

    using System.ServiceModel;
    using System.Windows;
    using Mustang.Acquisition.CommonData.Saturn.Acquisition;
    using Mustang.Acquisition.CommonData.Saturn.BeamControl;
    using Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
    using Mustang.Acquisition.Interfaces.Management.Scan;

    #endregion

    #region Interface Definitions

    /// <summary>
    /// This is the interface contract for control a beam control's acquisition engine.
    /// </summary>
    [ServiceContract(Name = "IBeamControlControl",
                     Namespace = "http://analysis.example/acquisition/saturn/beamcontrol/control",
                     CallbackContract = typeof(IBeamControlNotify),
                     SessionMode = SessionMode.Required)]
    [ServiceKnownType("GetKnownTypes",
                      typeof(BeamControlServiceKnownTypes))]
    public interface IBeamControlControl : ISaturnServerControl,
                                           IPropertyBagContractWCF
    {
        #region Public Methods

        /// <summary>
        /// Positions the beam.
        /// </summary>
        /// <param name="beamLocation">The beam location.</param>
        [OperationContract]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(AcquisitionFault))]
        void PositionBeam(BeamLocation beamLocation);


        /// <summary>
        /// The frame counts and pixel size are checked on the server. Invalid input comes back as
        /// ValidationFault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(AcquisitionFault))]
        void SetupScan(IScanObjectCollection scanObjectCollection,
                       int numberOfScanFrames,
                       int scanFrameRepeatCount,
                       Size pixelSize);

        [OperationContract]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(AcquisitionFault))]
        void StartScan(bool pauseAtEndOfEachFrame);


        /// <summary>
        /// Only StopScan also declares BeamControlFault, so callers should expect it only here.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(AcquisitionFault))]
        [FaultContract(typeof(BeamControlFault))]
        void StopScan(ScanStopMode scanStopMode);

        [OperationContract]
        [FaultContract(typeof(AcquisitionFault))]
        bool TryPause(PauseResumeReason pauseReason);


        [OperationContract]
        [FaultContract(typeof(AcquisitionFault))]
        bool TryResume(PauseResumeReason resumeReason);

        /// <summary>
        /// Continues a scan that halted under pauseAtEndOfEachFrame.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AcquisitionFault))]
        bool TryResumeEndOfFramePause();

        #endregion
    }


    /// <summary>
    /// Callback contract for the messages being sent back from a beam control
    /// server.
    /// </summary>
    [ServiceContract(Name = "IBeamControlNotify",
                     Namespace = "http://analysis.example/acquisition/saturn/beamcontrol/notify")]
    public interface IBeamControlNotify
        : ISaturnServerNotify,
          IPropertyBagCallbackContractWCF
    {
        #region Public Methods

        /// <summary>
        /// Called when the beam control device has completed its operation of positioning
        /// the beam.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void BeamPositioned(BeamLocation position);


        /// <summary>
        /// Callbacks are one-way, so the server does not wait for the client to handle them. Their
        /// order relies on the channel.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Finished(ScanResult scanResult);


        /// <summary>
        /// Gets raised when number of frames scanned
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void FrameComplete(int framesScanned);

        /// <summary>
        /// Gets raised when frame is started
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void FrameStarted(int frameNumber);


        /// <summary>
        /// Pausing and Resuming mark the start of a transition. Paused and Resumed mark its end.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Pausing();

        [OperationContract(IsOneWay = true)]
        void Paused();

        /// <summary>
        /// Called on paused at end of frame
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void PausedAtEndOfFrame(int frameNumber);


        [OperationContract(IsOneWay = true)]
        void Resumed();

        [OperationContract(IsOneWay = true)]
        void Resuming();

        [OperationContract(IsOneWay = true)]
        void Started();

        #endregion
    }

    #endregion
}
