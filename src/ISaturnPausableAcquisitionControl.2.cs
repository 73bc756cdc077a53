namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn
{
    #region

    using System.ServiceModel;
    using Mustang.Acquisition.CommonData.Saturn.Acquisition;

    #endregion

    /// <summary>
    /// Needs a session. The boolean results report whether the pause or resume was actually done.
    /// </summary>
    [ServiceContract(Name = "ISaturnPausableAcquisitionControl",
                     Namespace = "http://analysis.example/acquisition/saturn",
                     CallbackContract = typeof(ISaturnPausableAcquisitionNotify),
                     SessionMode = SessionMode.Required)]
    public interface ISaturnPausableAcquisitionControl : ISaturnAcquisitionControl
    {
        #region Methods

        [OperationContract]
        [FaultContract(typeof(AcquisitionFault))]
        bool TryPauseAcquisition();

        [OperationContract]
        [FaultContract(typeof(AcquisitionFault))]
        bool TryResumeAcquisition();

        #endregion
    }
}
