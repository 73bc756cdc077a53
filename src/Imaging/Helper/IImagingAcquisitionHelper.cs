namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.Helper
{
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
   using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;
   using System;

   /// <summary>
   /// The interface to the imaging acquisition part of the module.
   /// </summary>
   public interface IImagingAcquisitionHelper : IDisposable
   {
      /// <summary>
      /// Event to indicate that a acquisition has completed.
      /// </summary>
      event EventHandler<SaturnAcquisitionResultEventArgs> AcquisitionFinished;

      /// <summary>
      /// Event to indicate that an acquisition is starting.
      /// </summary>
      event EventHandler<SaturnAcquisitionEventArgs> AcquisitionStarting;

      /// <summary>
      /// Event to indicate that a frame of acquisition has complete.
      /// </summary>
      event EventHandler<SaturnAcquisitionFrameEventArgs> FrameComplete;

      /// <summary>
      /// Event to indicate that a frame of acquisition is starting.
      /// </summary>
      event EventHandler<SaturnAcquisitionFrameEventArgs> FrameStarting;

      /// <summary>
      /// Event to indicate that imaging data has been acquired.
      /// </summary>
      event EventHandler<InputImageDataEventArgs> DataAcquired;

      /// <summary>
      /// Gets the state of the SRS acquisition.
      /// </summary>
      AcquisitionStates AcquisitionState { get; }

      /// <summary>
      /// Start acquisition.
      /// </summary>
      void StartAcquisition();

      /// <summary>
      /// Stop acquisition.
      /// </summary>
      void StopAcquisition();

      /// <summary>
      /// Try to pause acquisition.
      /// </summary>
      /// <returns>true is acquisition is paused. false if pausing is delayed.</returns>
      bool TryPauseAcquisition();

      /// <summary>
      /// Try to resume acquisition.
      /// </summary>
      /// <returns>true if acquisitioen resumes. false of resuming is delayed.</returns>
      bool TryResumeAcquisition();
   }
}
