namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSimulator
{
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
   using System.ServiceModel;

   /// <summary>
   /// The client callback interface to the Oem Simulator module Control node.
   /// </summary>
   [ServiceContract(Namespace = "http://vendor.example/acquisition/saturn/oemsimulator",
                    Name = "IOemSimulatorNotify")]
   public interface IOemSimulatorNotify : ISaturnServerNotify, IPropertyBagCallbackContractWCF
   {
      /// <summary>
      /// Signal sent by the server to a client notifying it that the scanning beam has been moved
      /// to its requested position.
      /// </summary>
      /// <param name="position">The position of the beam</param>
      [OperationContract(IsOneWay = true)]
      void BeamPositioned(BeamLocation position);

      /// <summary>
      /// Signal sent by the server to a client notifying it that scan image aquisition has finished.
      /// </summary>
      /// <param name="scanResult">The result of the scan</param>
      [OperationContract(IsOneWay = true)]
      void Finished(ScanResult scanResult);

      /// <summary>
      /// Signal sent by the server to a client notifying it that a scan frame has finished.
      /// </summary>
      /// <param name="framesScanned">The number of frames scanned</param>
      [OperationContract(IsOneWay = true)]
      void FrameComplete(int framesScanned);

      /// <summary>
      /// Signal sent by the server to a client notifying it that a scan frame has started.
      /// </summary>
      /// <param name="frameNumber">The number of the frame which has started</param>
      [OperationContract(IsOneWay = true)]
      void FrameStarted(int frameNumber);

      /// <summary>
      /// Signal sent by the server to a client notifying it that a scan stream pause is starting
      /// and it may therefore consider pausing the X/Y image.
      /// </summary>
      [OperationContract(IsOneWay = true)]
      void Pausing();

      /// <summary>
      /// Signal sent by the server to a client notifying it that scanning has been halted
      /// </summary>
      [OperationContract(IsOneWay = true)]
      void Paused();

      /// <summary>
      /// Notification from the module in response to a pause command that scanning would be paused at the end of a frame.
      /// </summary>
      /// <param name="frameNumber">Frame number of the next scanned frame to pause after</param>
      [OperationContract(IsOneWay = true)]
      void PausedAtEndOfFrame(int frameNumber);

      /// <summary>
      /// Signal sent by the server to a client notifying it that scanning has been resumed
      /// </summary>
      [OperationContract(IsOneWay = true)]
      void Resumed();

      /// <summary>
      /// Signal sent by the server to a client notifying it that a scan stream resume is starting
      /// and it may therefore consider resuming the X/Y image.
      /// </summary>
      [OperationContract(IsOneWay = true)]
      void Resuming();

      /// <summary>
      /// Signal sent by the server to a client notifying it that image acquisition has begun.
      /// </summary>
      [OperationContract(IsOneWay = true)]
      void Started();
   }
}
