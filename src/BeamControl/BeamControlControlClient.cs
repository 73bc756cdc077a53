/*
 * Client for the beam-control server connection. It sends scan setup, start, stop, pause, resume
 * and beam-positioning requests over the base class's Channel. It also receives the server's
 * duplex callbacks and re-raises each one as a matching internal event. Because callbacks use
 * ConcurrencyMode.Multiple without the synchronization context, handlers can run on WCF worker
 * threads and in parallel, so subscribers that touch UI state must marshal it themselves.
 */
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Logging;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.Scan;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;
using System;
using System.ServiceModel;
using System.Windows;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl
{
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class BeamControlControlClient : SaturnControlClientBase<IBeamControlNotify, IBeamControlControl>, IBeamControlNotify
    {
        //Connection
        private const int MAX_MESSAGE_SIZE = 2048 * 1024;
        /// <summary>
        /// 2048 * 1024 is 2,097,152 bytes per message, so the pool holds 20,971,520 bytes; both
        /// limits go into the binding the base constructor builds.
        /// </summary>
        private const int MAX_BUFFER_POOL_SIZE = 10 * MAX_MESSAGE_SIZE; // Buffer enough for 10 packages.

        /// <summary>
        /// Only the channel factory is created here; no channel exists until a request reads
        /// Channel.
        /// </summary>
        public BeamControlControlClient(Uri address) :
            base(address, MAX_MESSAGE_SIZE, MAX_BUFFER_POOL_SIZE)
        {
        }

        #region Internal Events/Event Listeners

        /// <summary>
        /// Each event is raised from the IBeamControlNotify callback of the same name below, on
        /// whatever thread WCF delivers that callback.
        /// </summary>
        internal event EventHandler<BeamLocationEventArgs> BeamPositioned;
        internal event EventHandler<ScanResultEventArgs> Finished;
        internal event EventHandler<FrameCountEventArgs> FrameComplete;
        internal event EventHandler<FrameCountEventArgs> FrameStarted;
        internal event EventHandler Paused;
        internal event EventHandler Pausing;
        internal event EventHandler Resumed;
        internal event EventHandler Resuming;
        internal event EventHandler Started;
        internal event EventHandler<FrameCountEventArgs> PausedAtEndOfFrame;

        #endregion Internal Events/Event Listeners

        #region Internal Methods

        /// <summary>
        /// Every request method reads Channel afresh, so a faulted channel is aborted and replaced
        /// before the call goes out.
        /// </summary>
        internal void PositionBeam(BeamLocation beamLocation)
        {
            this.Channel.PositionBeam(beamLocation);
        }

        internal void SetupScan(IScanObjectCollection scanObjectCollection, int numberOfScanFrames, int scanFrameRepeatCount, Size pixelSize)
        {
            // The repeat count is narrowed to ushort. Values outside 0 to 65535 throw
            // OverflowException instead of wrapping.
            this.Channel.SetupScan(scanObjectCollection, numberOfScanFrames, checked((ushort)scanFrameRepeatCount), pixelSize);
        }

        internal void StartScan(bool pauseAtEndOfEachFrame)
        {
            this.Channel.StartScan(pauseAtEndOfEachFrame);
        }

        internal void StopScan(ScanStopMode scanStopMode)
        {
            this.Channel.StopScan(scanStopMode);
        }

        /// <summary>
        /// The server's answer is returned unchanged, and no local pause state is kept.
        /// </summary>
        internal bool TryPause(PauseResumeReason pauseReason)
        {
            return this.Channel.TryPause(pauseReason);
        }

        internal bool TryResume(PauseResumeReason resumeReason)
        {
            return this.Channel.TryResume(resumeReason);
        }

        internal bool TryResumeEndOfFramePause()
        {
            return this.Channel.TryResumeEndOfFramePause();
        }
        #endregion Internal Methods

        #region IBeamControlNotify
        /// <summary>
        /// Each callback wraps its server arguments in event args and raises the matching event
        /// inside LoggingHelpers.WrappedAction. The null-conditional invoke makes a callback with
        /// no subscribers a no-op.
        /// </summary>
        void IBeamControlNotify.BeamPositioned(BeamLocation position)
        {
            LoggingHelpers.WrappedAction(
                // Discard reply.
                () => this.BeamPositioned?.Invoke(this, new BeamLocationEventArgs(position)),
                true);
        }

        void IBeamControlNotify.Finished(ScanResult scanResult)
        {
            LoggingHelpers.WrappedAction(
                // Discard reply.
                () => this.Finished?.Invoke(this, new ScanResultEventArgs(scanResult)),
                true);
        }

        /// <summary>
        /// The framesScanned argument lands in FrameCountEventArgs.FrameNumber, so for this event
        /// that property holds a count of scanned frames.
        /// </summary>
        void IBeamControlNotify.FrameComplete(int framesScanned)
        {
            LoggingHelpers.WrappedAction(
                // Discard reply.
                () => this.FrameComplete?.Invoke(this, new FrameCountEventArgs(framesScanned)),
                true);
        }

        void IBeamControlNotify.FrameStarted(int frameNumber)
        {
            LoggingHelpers.WrappedAction(
                // Discard reply.
                () => this.FrameStarted?.Invoke(this, new FrameCountEventArgs(frameNumber)),
                true);
        }

        void IBeamControlNotify.Paused()
        {
            LoggingHelpers.WrappedAction(
                // Discard reply.
                () => this.Paused?.Invoke(this, EventArgs.Empty),
                true);
        }

        void IBeamControlNotify.Pausing()
        {
            LoggingHelpers.WrappedAction(
                // Discard reply.
                () => this.Pausing?.Invoke(this, EventArgs.Empty),
                true);
        }

        void IBeamControlNotify.Resumed()
        {
            LoggingHelpers.WrappedAction(
                // Discard reply.
                () => this.Resumed?.Invoke(this, EventArgs.Empty),
                true);
        }

        void IBeamControlNotify.Resuming()
        {
            LoggingHelpers.WrappedAction(
                // Discard reply.
                () => this.Resuming?.Invoke(this, EventArgs.Empty),
                true);
        }

        void IBeamControlNotify.Started()
        {
            LoggingHelpers.WrappedAction(
                // Discard reply.
                () => this.Started?.Invoke(this, EventArgs.Empty),
                true);
        }

        void IBeamControlNotify.PausedAtEndOfFrame(int frameNumber)
        {
            LoggingHelpers.WrappedAction(
                // Discard reply.
                () => this.PausedAtEndOfFrame?.Invoke(this, new FrameCountEventArgs(frameNumber)),
                true);
        }
        #endregion

        /// <summary>
        /// One logger for the type, returned through the base's abstract Log, so messages from the
        /// base class carry this type's name.
        /// </summary>
        private static readonly ILog LocalLog = LogManager.GetLogger(typeof(BeamControlControlClient));
        protected override ILog Log { get { return LocalLog; } }
    }

    /// <summary>
    /// Carries the ScanResult from the Finished callback, as received.
    /// </summary>
    public class ScanResultEventArgs : EventArgs
    {
        public ScanResultEventArgs(ScanResult scanResult)
        {
            ScanResult = scanResult;
        }

        public ScanResult ScanResult { get; }
    }

    public class BeamLocationEventArgs : EventArgs
    {
        public BeamLocationEventArgs(BeamLocation beamLocation)
        {
            BeamLocation = beamLocation;
        }

        public BeamLocation BeamLocation { get; }
    }

    /// <summary>
    /// Shared by FrameStarted, FrameComplete and PausedAtEndOfFrame; what FrameNumber means depends
    /// on which event raised it.
    /// </summary>
    public class FrameCountEventArgs : EventArgs
    {
        public FrameCountEventArgs(int frameNumber)
        {
            FrameNumber = frameNumber;
        }

        public int FrameNumber { get; }
    }
}
