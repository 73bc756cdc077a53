/*
 * Client for an OEM simulator's control service, built on SaturnControlClientBase and acting as
 * its own notify target. Scan commands pass straight through to the service channel. Each server
 * notification is re-raised as a .NET event carrying matching event args, and every raise runs
 * inside LoggingHelpers.WrappedAction. Instances are created from a service address through the
 * internal constructor.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Logging;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.Scan;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;
using System;
using System.Windows;
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;

// The tests reach the client through its internal constructor: the connection helper that creates
// it needs WPF, which Mono lacks.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests")]

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSimulator
{
    /// <summary>
    /// The base class is given the notify interface this class implements and the control interface
    /// whose channel the commands below use.
    /// </summary>
    public sealed class OemSimulatorControlClient : SaturnControlClientBase<IOemSimulatorNotify, IOemSimulatorControl>, IOemSimulatorNotify
    {
        #region Fields

        /// <summary>
        /// Returned by the Log override, so the base class logs under this type's name.
        /// </summary>
        private static readonly ILog LocalLog = LogManager.GetLogger(typeof(OemSimulatorControlClient));
        /// <summary>
        /// 2 * 1024 * 1024 = 2,097,152 bytes per message, and the pool below is 20 * 1024 * 1024 =
        /// 20,971,520 bytes. Both are passed to the base constructor.
        /// </summary>
        private const int MAX_MESSAGE_SIZE = 2 * 1024 * 1024;
        private const int MAX_BUFFER_POOL_SIZE = 20 * 1024 * 1024;
        #endregion Fields

        internal OemSimulatorControlClient(Uri address)
            : base(address, MAX_MESSAGE_SIZE, MAX_BUFFER_POOL_SIZE)
        {
        }

        protected override ILog Log
        {
            get { return LocalLog; }
        }

        public void SetupScan(IScanObjectCollection scanObjectCollection, int numberOfScanFrames, Size pixelSize)
        {
            this.Channel.SetupScan(scanObjectCollection, numberOfScanFrames, pixelSize);
        }

        public void StartScan(bool pauseAtEndOfEachFrame)
        {
            this.Channel.StartScan(pauseAtEndOfEachFrame);
        }

        public void StopScan(ScanStopMode scanStopMode)
        {
            this.Channel.StopScan(scanStopMode);
        }

        /// <summary>
        /// Returns the service's answer; no pause state is kept on this side.
        /// </summary>
        public bool TryPause(PauseResumeReason pauseResumeReason)
        {
            return this.Channel.TryPause(pauseResumeReason);
        }

        public bool TryResume(PauseResumeReason pauseResumeReason)
        {
            return this.Channel.TryResume(pauseResumeReason);
        }

        #region IOemSimulatorNotify Members

        /// <summary>
        /// The callbacks are explicit interface members, so callers reach them only through
        /// IOemSimulatorNotify. The null-conditional invoke skips the raise when there are no
        /// subscribers.
        /// </summary>
        void IOemSimulatorNotify.BeamPositioned(BeamLocation position)
        {
            LoggingHelpers.WrappedAction(() =>
            {
                this.BeamPositioned?.Invoke(this, new BeamLocationEventArgs(position));
            }, false);
        }

        void IOemSimulatorNotify.Finished(ScanResult scanResult)
        {
            LoggingHelpers.WrappedAction(() =>
            {
                this.Finished?.Invoke(this, new ScanResultEventArgs(scanResult));
            }, false);
        }

        /// <summary>
        /// FrameComplete and FrameStarted share FrameCountEventArgs, but FrameComplete carries the
        /// count of frames scanned while FrameStarted carries the number of the frame that started.
        /// </summary>
        void IOemSimulatorNotify.FrameComplete(int framesScanned)
        {
            LoggingHelpers.WrappedAction(() =>
            {
                this.FrameComplete?.Invoke(this, new FrameCountEventArgs(framesScanned));
            }, false);
        }

        void IOemSimulatorNotify.FrameStarted(int frameNumber)
        {
            LoggingHelpers.WrappedAction(() =>
            {
                this.FrameStarted?.Invoke(this, new FrameCountEventArgs(frameNumber));
            }, false);
        }

        void IOemSimulatorNotify.Paused()
        {
            LoggingHelpers.WrappedAction(() =>
            {
                this.Paused?.Invoke(this, EventArgs.Empty);
            }, false);
        }

        void IOemSimulatorNotify.PausedAtEndOfFrame(int frameNumber)
        {
            LoggingHelpers.WrappedAction(() =>
            {
                this.PausedAtEndOfFrame?.Invoke(this, new FrameCountEventArgs(frameNumber));
            }, false);
        }

        void IOemSimulatorNotify.Pausing()
        {
            LoggingHelpers.WrappedAction(() =>
            {
                this.Pausing?.Invoke(this, EventArgs.Empty);
            }, false);
        }

        void IOemSimulatorNotify.Resumed()
        {
            LoggingHelpers.WrappedAction(() =>
            {
                this.Resumed?.Invoke(this, EventArgs.Empty);
            }, false);
        }

        void IOemSimulatorNotify.Resuming()
        {
            LoggingHelpers.WrappedAction(() =>
            {
                this.Resuming?.Invoke(this, EventArgs.Empty);
            }, false);
        }

        void IOemSimulatorNotify.Started()
        {
            LoggingHelpers.WrappedAction(() =>
            {
                this.Started?.Invoke(this, EventArgs.Empty);
            }, false);
        }

        /// <summary>
        /// Each event is raised only from its matching IOemSimulatorNotify callback above.
        /// </summary>
        public event EventHandler<BeamLocationEventArgs> BeamPositioned;
        public event EventHandler<ScanResultEventArgs> Finished;
        public event EventHandler<FrameCountEventArgs> FrameComplete;
        public event EventHandler<FrameCountEventArgs> FrameStarted;
        public event EventHandler Paused;
        public event EventHandler<FrameCountEventArgs> PausedAtEndOfFrame;
        public event EventHandler Pausing;
        public event EventHandler Resumed;
        public event EventHandler Resuming;
        public event EventHandler Started;

        #endregion
    }
}
