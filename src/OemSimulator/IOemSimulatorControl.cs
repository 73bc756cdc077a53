namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSimulator
{
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
   using NORVOLOR.Mustang.Acquisition.Interfaces.Management.Scan;
   using System.ServiceModel;
   using System.Windows;

   /// <summary>
   /// The interface implemented by the Control node of the Oem Simulator module
   /// </summary>
   [ServiceContract(Namespace = "http://vendor.example/acquisition/saturn/oemsimulator", SessionMode = SessionMode.Required,
                    Name = "IOemSimulatorControl",
                    CallbackContract = typeof(IOemSimulatorNotify))]
   [ServiceKnownType("GetKnownTypes", typeof(OemSimulatorServiceKnownTypes))]
   public interface IOemSimulatorControl : ISaturnServerControl, IPropertyBagContractWCF
   {
      /// <summary>
      /// Position the Beam in the field at a specific location.
      /// </summary>
      /// <param name="beamLocation">The location to which to move the beam</param>
      [OperationContract]
      [FaultContract(typeof(ValidationFault))]
      [FaultContract(typeof(AcquisitionFault))]
      void PositionBeam(BeamLocation beamLocation);

      /// <summary>
      /// Set up the scanning, using supplied scan parameters.
      /// </summary>
      /// <param name="scanObjectCollection">The scan object collection to use in this scan</param>
      /// <param name="numberOfScanFrames">The number of frames to acquire</param>
      /// <param name="pixelSize">The size of the pixels to scan, in um</param>
      [OperationContract]
      [FaultContract(typeof(ValidationFault))]
      [FaultContract(typeof(AcquisitionFault))]
      void SetupScan(IScanObjectCollection scanObjectCollection, int numberOfScanFrames, Size pixelSize);

      /// <summary>
      /// Start an imaging scan using the scan parameters previously supplied.
      /// </summary>
      /// <param name="pauseAtEndOfEachFrame">Set to true to instruct the system to pause imaging at the end of each frame</param>
      [OperationContract]
      [FaultContract(typeof(ValidationFault))]
      [FaultContract(typeof(AcquisitionFault))]
      void StartScan(bool pauseAtEndOfEachFrame);

      /// <summary>
      /// Stop a scan in progress.
      /// </summary>
      /// <param name="scanStopMode">Indicate how to stop the scan.</param>
      [OperationContract]
      [FaultContract(typeof(ValidationFault))]
      [FaultContract(typeof(AcquisitionFault))]
      [FaultContract(typeof(BeamControlFault))]
      void StopScan(ScanStopMode scanStopMode);

      /// <summary>
      /// Try to pause the scan on the next safe boundary.
      /// </summary>
      /// <param name="pauseReason">Indicate the reason that the OEM is stopping scan</param>
      /// <returns>true if the hardware was paused. false if it was a long acquisition and the Oem module would announce the pause after. </returns>
      [OperationContract]
      [FaultContract(typeof(AcquisitionFault))]
      bool TryPause(PauseResumeReason pauseReason);

      /// <summary>
      /// Try to resume a paused scan.
      /// </summary>
      /// <param name="resumeReason">The reason that the OEM should resume the system</param>
      /// <returns>True if the hardware resumed. false if it was a long acquisition that would restart after.</returns>
      [OperationContract]
      [FaultContract(typeof(AcquisitionFault))]
      bool TryResume(PauseResumeReason resumeReason);
   }
}
