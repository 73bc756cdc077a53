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

    /// <summary>
    /// Wraps one BeamControlControlClient. It re-raises its scan events and mirrors scan state from
    /// the property bag.
    /// </summary>
    public sealed class BeamControlAcquisitionHelper : NotificationBase, IBeamControlAcquisitionHelper
    {
        #region Fields

        private readonly BeamControlControlClient controlClient;
        private BeamControlStates beamControlState_Primary;
        private BeamControlStates beamControlState_Secondary;
        private ScanConfiguration scanConfiguration;

        #endregion

        #region Constructors

        public BeamControlAcquisitionHelper(BeamControlControlClient controlClient)
        {
            // The client is not owned here. Dispose detaches the handlers but leaves the client
            // open.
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

            // Only the primary state starts from the bag. The secondary state and scan
            // configuration stay at their defaults until a server change arrives.
            this.beamControlState_Primary =
                this.controlClient.PropertyBag.GetValue<BeamControlPropertyId, BeamControlStates>(
                    BeamControlPropertyId.BeamControlState_Primary);

            // This is subscribed after the fields are set, so an early bag change cannot meet a
            // half-built helper.
            this.controlClient.PropertyBag.PropertyChanged += this.OnServerPropertyChanged;
        }

        /// <summary>
        /// No finalizer exists, so disposing is always true here. Detaching the handlers stops the
        /// client from keeping this helper alive.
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
            private set
            {
                // PropertyChanged is raised only when the value really changes.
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

        public ScanConfiguration ScanConfiguration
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

        /// <summary>
        /// When pauseAtEndOfEachFrame is true, PausedAtEndOfFrame follows each frame until
        /// TryResumeEndOfFramePause is called.
        /// </summary>
        public void StartScan(bool pauseAtEndOfEachFrame)
        {
            this.controlClient.StartScan(pauseAtEndOfEachFrame);
        }

        public void StopScan(ScanStopMode stopMode)
        {
            this.controlClient.StopScan(stopMode);
        }

        /// <summary>
        /// Returns false when the server declines the request, instead of throwing.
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

        private void OnServerPropertyChanged(object sender,
                                             PropertyObjectChangedEventArgs ea)
        {
            // The bag path must be a BeamControlPropertyId member name. Anything else is ignored.
            if (Enum.TryParse(ea.FullPath, out BeamControlPropertyId property))
            {
                switch (property)
                {
                    case BeamControlPropertyId.BeamControlState_Primary:
                        // Parsing the string form accepts either an enum value or its name. An
                        // unknown name throws.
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
                        // ScanConfiguration is parsed as an enum, in the same way as the states.
                        this.ScanConfiguration =
                            (ScanConfiguration)
                            Enum.Parse(typeof(ScanConfiguration),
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
