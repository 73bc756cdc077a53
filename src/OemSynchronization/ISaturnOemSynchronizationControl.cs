namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSynchronization
{
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
   using NORVOLOR.Mustang.Acquisition.Interfaces.Management.Scan;
   using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;
   using System.ServiceModel;
   using System.Windows;

   /// <summary>
   /// The service interface adopted by the Saturn OEM Synchronization Server node
   /// </summary>
   [ServiceContract(
      Namespace = "http://vendor.example/acquisition/saturn/oemsynchronization",
      Name = "ISaturnOEMSynchronizationControl",
      SessionMode = SessionMode.Required,
      CallbackContract = typeof(ISaturnOEMSynchronizationNotify))]
   [ServiceKnownType("GetKnownTypes", typeof(OemSynchronizationServiceKnownTypes))]
   public interface ISaturnOEMSynchronizationControl : IPropertyBagContractWCF, ISaturnServerControl
   {
      /// <summary>
      /// Set up for a scan operation.
      /// </summary>
      /// <param name="scanObjectCollection">The scan object collection to use for the scan</param>
      /// <param name="numberOfScanFrames">The number of frames to acquire</param>
      /// <param name="pixelSize">The size of the pixels to scan, in um.</param>
      [OperationContract]
      [FaultContract(typeof(ValidationFault))]
      void SetupScan(IScanObjectCollection scanObjectCollection, int numberOfScanFrames, Size pixelSize);

      /// <summary>
      /// Start a laser scan. Required properties must have previously been set.
      /// </summary>
      [OperationContract]
      [FaultContract(typeof(OemSynchronizationFault))]
      [FaultContract(typeof(ValidationFault))]
      void StartScan();

      /// <summary>
      /// Stop a laser scan.
      /// </summary>
      /// <param name="scanStopMode">Indicate how to stop the scan.</param>
      [OperationContract]
      [FaultContract(typeof(OemSynchronizationFault))]
      void StopScan(ScanStopMode scanStopMode);

      /// <summary>
      /// Try to pause the scan on the next safe boundary.
      /// </summary>
      /// <returns>true if the hardware was paused. false if it was a long acquisition and the Oem module would announce the pause after. </returns>
      [OperationContract]
      [FaultContract(typeof(OemSynchronizationFault))]
      bool TryPause();

      /// <summary>
      /// Try to resume a paused scan.
      /// </summary>
      /// <returns>True if the hardware resumed. false if it was a long acquisition that would restart after.</returns>
      [OperationContract]
      [FaultContract(typeof(OemSynchronizationFault))]
      bool TryResume();
   }
}
