using log4net;
using log4net.Util;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Logging;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging;
using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DriftCorrection
{
    /// <summary>
    /// Client side methods for interaction with WCF for the Saturn Drift Correction Control service.
    /// </summary>
    [System.ServiceModel.CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Multiple)]
    public sealed class SaturnDriftCorrectionControlClient : SaturnControlClientBase<ISaturnDriftCorrectionNotify, ISaturnDriftCorrectionControl>, 
        ISaturnDriftCorrectionNotify, 
        IImagingNotify,
        ISaturnPausableAcquisitionNotify,
        ISaturnServerNotify,
        IPropertyBagCallbackContractWCF,
        IBeamControlNotify,
        IImagingDataNotify, 
        ISaturnAcquisitionControlClient
    {
        #region private data members

        private static readonly ILog LocalLog = LogManager.GetLogger(typeof(SaturnDriftCorrectionControlClient));

        private readonly ImagingClientProxy imagingClientProxy;

        #endregion private data members

        #region events

        /// <summary>
        /// Raised when drift correction results are acquired.
        /// </summary>
        public event EventHandler<OffsetChangedEventArgs> OffsetChanged;

        /// <summary>
        /// Raised when scan data is acquired.
        /// </summary>
        public event EventHandler<ImagingInputDataEventArgs> DriftDataAcquired;

        /// <summary>
        /// Raised when the beam location of the acquisition system changes.
        /// </summary>
        public event EventHandler<BeamLocationEventArgs> BeamPositioned;

        /// <summary>
        /// Raised when scan is finished.
        /// </summary>
        public event EventHandler<ScanResultEventArgs> ScanFinished;

        /// <summary>
        /// Raised when a frame of the scan is completed.
        /// </summary>
        public event EventHandler<FrameCountEventArgs> ScanFrameComplete;

        /// <summary>
        /// Raised when a new frame of the scan is started.
        /// </summary>
        public event EventHandler<FrameCountEventArgs> ScanFrameStarted;

        /// <summary>
        /// Raised when the scan is paused.
        /// </summary>
        public event EventHandler ScanPaused;

        /// <summary>
        /// Raised when a the scan is being paused.
        /// </summary>
        public event EventHandler ScanPausing;

        /// <summary>
        /// Raised when the scan is resumed.
        /// </summary>
        public event EventHandler ScanResumed;

        /// <summary>
        /// Raised when a the scan is being resumed.
        /// </summary>
        public event EventHandler ScanResuming;

        /// <summary>
        /// Raised when the scan actually starts.
        /// </summary>
        public event EventHandler ScanStarted;

        #endregion events

        #region Constructor


        /// <summary>
        /// The connection to the server end of the scanning ...so the values are indicative of what came from the Saturn.BeamControl.Server
        /// </summary>
        /// <param name="address">The location of the WCF server.</param>
        public SaturnDriftCorrectionControlClient(Uri address)
            : base(address)
        {
            //Create the imaging client proxy to get acquired data.  This call was done when this classes contained a concrete proxy base, but that
            //is no longer possible, so it is done here
            this.imagingClientProxy = new ImagingClientProxy(this);
            // Subscribe before connecting so that a fault raised during Connect still reaches
            // OnClientProxyFaulted and is forwarded as this client's own fault.
            this.imagingClientProxy.ConnectionFaulted += this.OnClientProxyFaulted;
            // The imaging proxy calls back into this instance, which is why this class also
            // implements IImagingDataNotify and receives DataAcquired and Flush.
            this.imagingClientProxy.Connect(this, nameof(SaturnDriftCorrectionControlClient));
        }

        /// <summary>
        /// The forward the client proxy faulted event.
        /// </summary>
        private void OnClientProxyFaulted(object sender, EventArgs e)
        {
            // Unsubscribe first so a proxy that raises ConnectionFaulted more than once forwards
            // only one fault through InvokeFaulted.
            this.imagingClientProxy.ConnectionFaulted -= this.OnClientProxyFaulted;
            this.InvokeFaulted();
        }

        /// <summary>
        /// WCF notification. Synchronized with the client's message synchronization context.
        /// </summary>
        /// <param name="offsetAppliedState">The offset result state from the system.</param>
        void ISaturnDriftCorrectionNotify.OffsetApplied(OffsetAppliedState offsetAppliedState)
        {
            // The args are built outside the wrapped action, so a null offsetAppliedState throws
            // here, before any subscriber runs.
            OffsetChangedEventArgs offsetChangedEventArgs = new OffsetChangedEventArgs(
                                                                                       offsetAppliedState.XOffset,
                                                                                       offsetAppliedState.YOffset,
                                                                                       offsetAppliedState.Chord,
                                                                                       offsetAppliedState.PositionInChord,
                                                                                       offsetAppliedState.Reason);
            // The second argument is true here and in the beam notifications but false for
            // DataAcquired; the per-packet image path is the one call that differs.
            LoggingHelpers.WrappedAction(() => { this.OffsetChanged?.Invoke(this, offsetChangedEventArgs); }, true);
        }


        /// <summary>
        /// Do nothing
        /// </summary>
        void IImagingDataNotify.Flush()
        {
        }

        /// <summary>
        /// Notifies clients that a CCD packet was received by the image server.
        /// </summary>
        void IImagingDataNotify.DataAcquired(byte inputIndex, int inputPacketId, byte[] data)
        {
            // DebugExt takes a lambda, so the interpolated string is only formatted when debug
            // logging is on; this matters on a path called once per data packet.
            LocalLog.DebugExt(() => FormattableString.Invariant($"DataAcquired SourceId ({inputIndex}) packetId ({inputPacketId})"));
            // The callback behavior sets UseSynchronizationContext to false and ConcurrencyMode to
            // Multiple, so this can run on a WCF thread alongside other notifications; handlers
            // must do their own thread marshalling.
            LoggingHelpers.WrappedAction(() => 
            { 
                // The data array is passed to subscribers unchanged, so every handler sees the
                // same byte array instance.
                this.DriftDataAcquired?.Invoke(this, new ImagingInputDataEventArgs(inputIndex, inputPacketId, data)); 
            }, false);
        }

        #endregion Constructor

        #region methods


        /// <summary>
        /// Asks to get the Uri for the server connection
        /// </summary>
        public Uri FetchServerConnectionUri()
        {
            // Channel comes from SaturnControlClientBase; every forwarding method below fails in
            // the way that channel fails when the connection is closed or faulted.
            return Channel.FetchServerConnectionUri();
        }

        /// <summary>
        /// Called with the serializer version being used to do the final configuration of the WCF connection serializer.
        /// </summary>
        public void InitializeSerializer(byte version)
        {
            // This is the final serializer configuration step for the connection, so call it
            // before any setup or acquisition calls.
            this.Channel.InitializeSerializer(version);
        }

        /// <summary>
        /// Asks the remote side to make sure the ServerNotificationUri is up and running to satisfy the client.
        /// </summary>
        public void ListenForPing()
        {
            Channel.ListenForPing();
        }

        /// <summary>
        /// Sets the volatages required to track the scan.
        /// </summary>
        /// <param name="scanAreaVoltages">Start, width, and height of the scanned area.</param>
        /// <param name="scanVoltageLimits">Legal values for the scanner voltages.</param>
        public void SetTrackScanVoltages(ScanAreaVoltages scanAreaVoltages, ScanVoltageLimits scanVoltageLimits)
        {
            this.Channel.SetTrackScanVoltages(scanAreaVoltages, scanVoltageLimits);
        }

        /// <summary>
        /// Sets the scan parameters for a new scan. The set should contains a track scan and a scan template for the imaging.  The points of reference are the
        /// absolute coordinates of the track scan and how the full image is described to the imaging system.
        /// </summary>
        /// <param name="scanObjectCollection">The set of scans to be performed.</param>
        /// <param name="numberOfScanFrames">The number of frames to scan.  This is important for image collection.</param>
        /// <param name="pixelSize">The suggested size of the pixels for use in alignment calculations.</param>
        public void SetupScan(IScanObjectCollection scanObjectCollection, int numberOfScanFrames, Size pixelSize)
        {
            // The collection passed here must be serializable by WCF; its concrete type,
            // ScanObjectCollection, is in the known-types list.
            this.Channel.SetupScan(scanObjectCollection, numberOfScanFrames, pixelSize);
        }

        /// <summary>
        /// Starts the scan.
        /// </summary>
        public void StartAcquisition()
        {
            // The catch only rethrows with the original stack, so exceptions from StartAcquisition
            // reach the caller unchanged.
            try
            {
                this.Channel.StartAcquisition();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Stops the scan. Not used by drift correction.
        /// </summary>
        public void StopAcquisition()
        {
            this.Channel.StopAcquisition();
        }

        #endregion methods

        /// <summary>
        /// Gives the base class this type's logger, so messages it logs are tagged with
        /// SaturnDriftCorrectionControlClient.
        /// </summary>
        protected override ILog Log => LocalLog;

        #region IDisposable Support
        /// <summary>
        /// This flag guards only this class's own cleanup; base.Dispose is still called on every
        /// call and must handle repeat calls itself.
        /// </summary>
        private bool disposedValue = false;
        protected override void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // The imaging proxy is disposed only on an explicit Dispose and never from a
                    // finalizer path, because it is a managed object.
                    this.imagingClientProxy.Dispose();
                }

                this.disposedValue = true;
            }
            // The base call comes after the proxy is disposed, so the imaging connection is closed
            // before the control channel.
            base.Dispose(disposing);
        }

        #endregion IDisposable Support

        #region IBeamControlNotify Events

        /// <summary>
        /// Event that reports that the beam has been positioned toa valid location
        /// </summary>
        /// <param name="position">Position on the screen of the beam scanner</param>
        void IBeamControlNotify.BeamPositioned(BeamLocation position)
        {
            // This notification and the ones below use the same wrapper with true, so a handler
            // exception is dealt with by LoggingHelpers and not passed back into the WCF callback.
            LoggingHelpers.WrappedAction(() => { this.BeamPositioned?.Invoke(this, new BeamLocationEventArgs(position)); }, true);
        }

        /// <summary>
        /// Called when the server wants to notify all interested participants that it has 
        /// finished a scan.
        /// </summary>
        /// <param name="scanResult">The scan result from the scanning system</param>
        void IBeamControlNotify.Finished(ScanResult scanResult)
        {
            LoggingHelpers.WrappedAction(() => { this.ScanFinished?.Invoke(this, new ScanResultEventArgs(scanResult)); }, true);
        }

        /// <summary>
        /// Called when the server wants to notify all interested participants that it has 
        /// finished a frame of the scan.
        /// </summary>
        /// <param name="framesScanned">The number of frames that were scanned.  This should
        /// be unnecessary because there is already a 'frame started' notification.  If frame start/stop is not actually the way the server breaks up scanning into sections, 
        /// this will play like a normal event, but will still be reliable.</param>
        void IBeamControlNotify.FrameComplete(int framesScanned)
        {
            // framesScanned is passed through unchanged as the event's frame count, the same
            // event-args type that FrameStarted uses for its frame number.
            LoggingHelpers.WrappedAction(() => { this.ScanFrameComplete?.Invoke(this, new FrameCountEventArgs(framesScanned)); }, true);
        }

        /// <summary>
        /// Called when the server wants to notify all interested participants that it has 
        /// started a frame of the scan.
        /// </summary>
        void IBeamControlNotify.FrameStarted(int frameNumber)
        {
            LoggingHelpers.WrappedAction(() => { this.ScanFrameStarted?.Invoke(this, new FrameCountEventArgs(frameNumber)); }, true);
        }

        /// <summary>
        /// Called when the server wants to notify all interested participants that it has 
        /// finished pausing
        /// </summary>
        void IBeamControlNotify.Paused()
        {
            LoggingHelpers.WrappedAction(() => { this.ScanPaused?.Invoke(this, EventArgs.Empty); }, true);
        }

        /// <summary>
        /// Called when the server wants to notify all interested participants that it is pausing
        /// </summary>
        void IBeamControlNotify.Pausing()
        {
            LoggingHelpers.WrappedAction(() => { this.ScanPausing?.Invoke(this, EventArgs.Empty); }, true);
        }

        /// <summary>
        /// Called when the server wants to notify all interested participants that
        /// it has resumed scanning.
        /// </summary>
        void IBeamControlNotify.Resumed()
        {
            LoggingHelpers.WrappedAction(() => { this.ScanResumed?.Invoke(this, EventArgs.Empty); }, true);
        }

        /// <summary>
        /// Called when the server wants to notify all interested participants that it is resuming
        /// scanning
        /// </summary>
        void IBeamControlNotify.Resuming()
        {
            LoggingHelpers.WrappedAction(() => { this.ScanResuming?.Invoke(this, EventArgs.Empty); }, true);
        }

        /// <summary>
        /// Called when the server wants to notify all interested participants that it has 
        /// started scanning
        /// </summary>
        void IBeamControlNotify.Started()
        {
            LoggingHelpers.WrappedAction(() => { this.ScanStarted?.Invoke(this, EventArgs.Empty); }, true);
        }

        /// <summary>
        /// There is no event for this notification; it is only logged as a warning, so subscribers
        /// never hear of it.
        /// </summary>
        void IBeamControlNotify.PausedAtEndOfFrame(int frameNumber)
        {
            // Log resolves to LocalLog through the override above.
            Log.Warn("PausedAtEndOfFrame received on SaturnDriftCorrectionControlClient");
        }

        #endregion IBeamControlNotify Events
    }
}
