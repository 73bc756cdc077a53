namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSynchronization.Helper
{
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization;
   using NORVOLOR.Mustang.Acquisition.Interfaces.Management.Scan;
   using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl;
   using System;
   using System.Windows;

   /// <summary>
   /// The interface to use to manage configuration of the properties which control the determination of the Oem module
   /// </summary>
   public interface IOemSynchronizationHelper : IDisposable
   {
      /// <summary>
      /// OEM Synchronization event to indicate to a client that the instruction scan has finished.
      /// </summary>
      event EventHandler<ScanResultEventArgs> Finished;

      /// <summary>
      /// Event to indicate to the client that a scan frame has completed.
      /// </summary>
      event EventHandler<FrameCountEventArgs> FrameComplete;

      /// <summary>
      /// Event to indicate to the client that a scan frame has started.
      /// </summary>
      event EventHandler<FrameCountEventArgs> FrameStarted;

      /// <summary>
      /// Event to indicate to the client that the instruction scan has started.
      /// </summary>
      event EventHandler Started;

      /// <summary>
      /// Event to indicate that the server has faulted and is now disconnected.
      /// </summary>
      event EventHandler ServerFaulted;

      /// <summary>
      /// Event to indicate that the server has disconnected from this client.
      /// </summary>
      event EventHandler ServerDisconnected;

      /// <summary>
      /// Event to indicate that the server is closed.
      /// </summary>
      event EventHandler ServerClosed;

      /// <summary>
      /// Gets the OEM synchronization capabilities.
      /// </summary>
      IOemSynchronizationCapabilityHelper Capabilities { get; }

      /// <summary>
      /// Gets the number of the current frame being scanned
      /// </summary>
      uint Diagnostic_FrameCount { get; }

      /// <summary>
      /// Gets the current line in the current frame being scanned
      /// </summary>
      ushort Diagnostic_LineCount { get; }

      /// <summary>
      /// Gets the current pixel in the current lint being scanned
      /// </summary>
      uint Diagnostic_PixelCount { get; }

      /// <summary>
      /// Gets or sets the OEM module synchronization operation mode.
      /// </summary>
      OemSynchronizationMode OemSynchronizationMode { get; set; }

      /// <summary>
      /// Gets the state of the Oem module synchronizationg operation
      /// </summary>
      OemSynchronizationStates OemSynchronizationState { get; }

      /// <summary>
      /// Gets or sets the throttle setting of the synchronization trigger.
      /// </summary>
      bool OemSynchronizationThrottle { get; set; }

      /// <summary>
      /// Gets or sets the OEM module synchronization operation throttle enable.
      /// </summary>
      bool OemSynchronizationThrottleEnable { get; set; }

      /// <summary>
      /// Set up the scanning, using supplied scan parameters.
      /// </summary>
      /// <param name="scanObjectCollection">The scan object collection to use for the scan</param>
      /// <param name="numberOfScanFrames">The number of frames to acquire</param>
      /// <param name="pixelSize">The size of the pixels to scan, in um.</param>
      void SetupScan(IScanObjectCollection scanObjectCollection, int numberOfScanFrames, Size pixelSize);

      /// <summary>
      /// Start a scan. Required properties must have previosuly been set.
      /// </summary>
      void StartScan();

      /// <summary>
      /// Stop a laser scan.
      /// </summary>
      /// <param name="scanStopMode">Indicate how to stop the scan.</param>
      void StopScan(ScanStopMode scanStopMode);

      /// <summary>
      /// Gets or sets the OEM module synchronisation operation time per pixel.
      /// </summary>
      double TimePerPixel_us { get; set; }

      /// <summary>
      /// Gets or sets the OEM module synchronisation operation time between synchronization signal and pixel start.
      /// </summary>
      double TimeSyncToPixelStart_us { get; set; }
   }
}
