/*
 * Wraps a beam control client for scan acquisition. Scan commands pass straight through to the
 * client, and the client's scan lifecycle callbacks are re-raised unchanged as this object's own
 * events. It also mirrors the primary and secondary beam control states and the scan configuration
 * from the client's property bag. When the bag reports a change it updates them, raising
 * PropertyChanged only when a value really differs. The constructor attaches every handler and
 * Dispose detaches them; until then the client's events keep a reference to the helper.
 */
namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl.Helper
{
    #region

    using System;
    using System.Windows;
    using Mustang.Acquisition.CommonData.Saturn.BeamControl;
    using Mustang.Acquisition.CommonData.Saturn.PropertyBag;
    using Mustang.Acquisition.Interfaces.Management.Scan;
    using Mustang.Common;

    #endregion

    public sealed class BeamControlAcquisitionHelper : NotificationBase, IBeamControlAcquisitionHelper
    {
        #region Fields

        /// <summary>
        /// Shared source of commands, lifecycle events and the property bag. Dispose detaches from
        /// it but does not dispose it.
        /// </summary>
        private readonly BeamControlControlClient controlClient;
        private BeamControlStates beamControlState_Primary;
        /// <summary>
        /// Unlike the primary state, this is not read from the bag in the constructor. It holds the
        /// enum's default value until the bag first reports a change to it.
        /// </summary>
        private BeamControlStates beamControlState_Secondary;
        private NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ScanConfiguration scanConfiguration;

        #endregion

        #region Constructors

        public BeamControlAcquisitionHelper(BeamControlControlClient controlClient)
        {
            this.controlClient = controlClient;

            this.controlClient.Finished += this.OnFinished;
            this.controlClient.FrameComplete += this.OnFrameComplete;
            this.controlClient.FrameStarted += this.OnFrameStarted;
            this.controlClient.Paused += this.OnPaused;
            this.controlClient.PausedAtEndOfFrame += this.OnPausedAtEndOfFrame;
            this.controlClient.Pausing += this.OnPausing;
            this.controlClient.Resumed += this.OnResumed;
            this.controlClient.Resuming += this.OnResuming;
            this.controlClient.Started += this.OnStarted;

            // Seeds the primary state from the bag so the property is right before any change
            // arrives. The field is written directly, so no PropertyChanged is raised here.
            this.beamControlState_Primary =
                this.controlClient.PropertyBag.GetValue<BeamControlPropertyId, BeamControlStates>(
                    BeamControlPropertyId.BeamControlState_Primary);

            // Attached after the initial read. Any change the bag raises from then on goes through
            // OnServerPropertyChanged to the mirrored properties.
            this.controlClient.PropertyBag.PropertyChanged += this.OnServerPropertyChanged;
        }

        /// <summary>
        /// Detaches the same handlers the constructor attached, the property bag first, so later
        /// server changes and lifecycle callbacks no longer reach this instance. With disposing
        /// false nothing is done.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.controlClient.PropertyBag.PropertyChanged -= this.OnServerPropertyChanged;
                this.controlClient.Finished -= this.OnFinished;
                this.controlClient.FrameComplete -= this.OnFrameComplete;
                this.controlClient.FrameStarted -= this.OnFrameStarted;
                this.controlClient.Paused -= this.OnPaused;
                this.controlClient.PausedAtEndOfFrame -= this.OnPausedAtEndOfFrame;
                this.controlClient.Pausing -= this.OnPausing;
                this.controlClient.Resumed -= this.OnResumed;
                this.controlClient.Resuming -= this.OnResuming;
                this.controlClient.Started -= this.OnStarted;
            }
        }

        #endregion

        #region Events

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

        #region Properties

        public BeamControlStates BeamControlState_Primary
        {
            get { return this.beamControlState_Primary; }
            // Private, so only server changes set it. The equality check keeps a repeated server
            // value from raising PropertyChanged again.
            private set
            {
                if (value != this.beamControlState_Primary)
                {
                    this.beamControlState_Primary = value;
                    this.RaisePropertyChanged(nameof(this.BeamControlState_Primary));
                }
            }
        }

        public BeamControlStates BeamControlState_Secondary
        {
            get { return this.beamControlState_Secondary; }
            private set
            {
                if (value != this.beamControlState_Secondary)
                {
                    this.beamControlState_Secondary = value;
                    this.RaisePropertyChanged(nameof(this.BeamControlState_Secondary));
                }
            }
        }

        public NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ScanConfiguration ScanConfiguration
        {
            get { return this.scanConfiguration; }
            private set
            {
                if (value != this.scanConfiguration)
                {
                    this.scanConfiguration = value;
                    this.RaisePropertyChanged(
                        nameof(this.ScanConfiguration));
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Like the other command methods below, this adds nothing to the client call. Arguments go
        /// through as given, and any result or exception from the client reaches the caller
        /// unchanged.
        /// </summary>
        public void SetupScan(IScanObjectCollection scanObjectCollection,
                              int numberOfScanFrames,
                              int scanFrameRepeatCount,
                              Size pixelSize)
        {
            this.controlClient.SetupScan(scanObjectCollection,
                                         numberOfScanFrames,
                                         scanFrameRepeatCount,
                                         pixelSize);
        }

        public void StartScan(bool pauseAtEndOfEachFrame)
        {
            this.controlClient.StartScan(pauseAtEndOfEachFrame);
        }

        public void StopScan(ScanStopMode stopMode)
        {
            this.controlClient.StopScan(stopMode);
        }

        /// <summary>
        /// Returns the client's answer as is. A false result is neither turned into an exception
        /// nor retried.
        /// </summary>
        public bool TryPause(
            NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition.PauseResumeReason pauseReason)
        {
            return this.controlClient.TryPause(pauseReason);
        }

        public bool TryResume(
            NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition.PauseResumeReason resumeReason)
        {
            return this.controlClient.TryResume(resumeReason);
        }

        public bool TryResumeEndOfFramePause()
        {
            return this.controlClient.TryResumeEndOfFramePause();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each of these handlers passes on the sender it received rather than this helper. The
        /// null-conditional call makes an event with no subscribers a no-op.
        /// </summary>
        private void OnFinished(object sender,
                                ScanResultEventArgs e)
        {
            this.Finished?.Invoke(sender, e);
        }

        private void OnFrameComplete(object sender,
                                     FrameCountEventArgs e)
        {
            this.FrameComplete?.Invoke(sender, e);
        }

        private void OnFrameStarted(object sender,
                                    FrameCountEventArgs e)
        {
            this.FrameStarted?.Invoke(sender, e);
        }

        private void OnPaused(object sender,
                              EventArgs e)
        {
            this.Paused?.Invoke(sender, e);
        }

        private void OnPausedAtEndOfFrame(object sender, FrameCountEventArgs e)
        {
            this.PausedAtEndOfFrame?.Invoke(sender, e);
        }

        private void OnPausing(object sender,
                               EventArgs e)
        {
            this.Pausing?.Invoke(sender, e);
        }

        private void OnResumed(object sender,
                               EventArgs e)
        {
            this.Resumed?.Invoke(sender, e);
        }

        private void OnResuming(object sender,
                                EventArgs e)
        {
            this.Resuming?.Invoke(sender, e);
        }

        /// <summary>
        /// Maps a bag change onto one of the three mirrored properties. Changes under any other
        /// path, or to members without a case, are ignored.
        /// </summary>
        private void OnServerPropertyChanged(object sender,
                                             PropertyObjectChangedEventArgs ea)
        {
            // FullPath has to parse as a BeamControlPropertyId, for example
            // "BeamControlState_Secondary" selects the second case. A path that does not parse
            // falls through silently.
            if (Enum.TryParse(ea.FullPath, out BeamControlPropertyId property))
            {
                switch (property)
                {
                    case BeamControlPropertyId.BeamControlState_Primary:
                        // The state is converted through its text, so it works whether the bag
                        // holds the enum value or its name. Text that is neither a member name nor
                        // a number makes Enum.Parse throw out of the event handler. Setting
                        // through the property raises PropertyChanged only if the state changed.
                        this.BeamControlState_Primary =
                            (BeamControlStates)Enum.Parse(typeof(BeamControlStates),
                                                          ea.State.ToString());
                        break;
                    case BeamControlPropertyId.BeamControlState_Secondary:
                        this.BeamControlState_Secondary =
                            (BeamControlStates)Enum.Parse(typeof(BeamControlStates),
                                                          ea.State.ToString());
                        break;
                    case BeamControlPropertyId.ScanConfiguration:
                        // The scan configuration goes through the same text round trip, so its
                        // value must read as a member name or number of that enum.
                        this.ScanConfiguration =
                            (NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ScanConfiguration)
                            Enum.Parse(typeof(NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ScanConfiguration),
                                       ea.State.ToString());
                        break;
                }
            }
        }

        private void OnStarted(object sender,
                               EventArgs e)
        {
            this.Started?.Invoke(sender, e);
        }

        #endregion
    }
}
