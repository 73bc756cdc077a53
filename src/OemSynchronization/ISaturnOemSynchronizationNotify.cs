namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSynchronization
{
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
   using System.ServiceModel;

   /// <summary>
   /// The client callback interface to the Saturn OEM Synchronization Server node
   /// </summary>
   [ServiceContract(Namespace = "http://vendor.example/acquisition/saturn/oemsynchronization",
                    Name = "ISaturnOEMSynchronizationNotify")]
   public interface ISaturnOEMSynchronizationNotify : ISaturnServerNotify, IPropertyBagCallbackContractWCF
   {
      /// <summary>
      /// Server to client notification of the end of the scan
      /// </summary>
      /// <param name="scanResult">The result of the scan</param>
      [OperationContract(IsOneWay = true)]
      void Finished(ScanResult scanResult);

      /// <summary>
      /// Server to client notification of the end of a frame
      /// </summary>
      /// <param name="framesScanned">The number of frames that have now been scanned without this scan operation</param>
      [OperationContract(IsOneWay = true)]
      void FrameComplete(int framesScanned);

      /// <summary>
      /// Server to client notification of the start of a frame
      /// </summary>
      /// <param name="frameNumber">The number of the frame which this client is about to scan</param>
      [OperationContract(IsOneWay = true)]
      void FrameStarted(int frameNumber);

      /// <summary>
      /// Server to client notification of the start of the scan to indicate it is synchronized with OEM access
      /// </summary>
      [OperationContract(IsOneWay = true)]
      void Started();
   }
}
