using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Tilt;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock;
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Utilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DetectorControl.Helpers
{
    /// <summary>
    /// Provides a wrapped around the tilt control client that automatically
    /// subscribes to changes to the required properties.
    /// </summary>
    /// <status>
    /// Alpha|Beta|Pink|Production
    /// </status>
    public class SaturnTiltControlHelper : NotificationBase, IDisposable
    {
        /// <summary>
        /// Logger named after the declaring type, shared by every instance of this helper.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Root paths that ServerPropertyBag_PropertyChanged matches against to route a change to
        /// the right handler.
        /// </summary>
        private static PropertyPath proximityBasePath = PropertyPath.Create<string>("Proximity");
        private static PropertyPath tiltBasePath = PropertyPath.Create<string>("Tilt");
        private static PropertyPath insertionBasePath = PropertyPath.Create<string>("Insertion");
        private static PropertyPath interlockBasePath = PropertyPath.Create<string>("Interlock");
        private readonly SaturnDetectorControlClient detectorControlClient;
        private readonly IPropertyBag controlClientPropertyBag;
        private readonly Timer positionUpdateTimer;
        private System.Threading.Tasks.Task updates = System.Threading.Tasks.Task.CompletedTask;
        /// <summary>
        /// Interval of the position poll while the detector moves, so Angle and Elevation are
        /// re-announced four times a second.
        /// </summary>
        private const int PositionUpdateIntervalInMs = 250;
        private bool detectorTiltChanging;
        private bool detectorInsertionChanging;
        private bool proximityStateClear;
        /// <summary>
        /// Guards the two movement flags and the timer period so that change handlers running on
        /// pool threads never interleave their updates.
        /// </summary>
        private object syncLock = new object();
        private bool disposed;
        /// <summary>
        /// Initializes the tilt control helper.
        /// </summary>
        /// <param name="detectorControlClient"></param>
        public SaturnTiltControlHelper(SaturnDetectorControlClient detectorControlClient)
        {
            // The helper reads the client's property bag at once, so a null client would fail
            // later; it is rejected here instead.
            if (detectorControlClient == null)
            {
                throw new ArgumentNullException(nameof(detectorControlClient));
            }

            this.detectorControlClient = detectorControlClient;

            controlClientPropertyBag = detectorControlClient.PropertyBag;

            // Always reported as true; it is not read from the property bag.
            HasInterlock = true;

            this.HasAbsolutePosition = controlClientPropertyBag.GetValue<TiltPropertyId, bool>(tiltBasePath, TiltPropertyId.IsNativePositionAvailable);
            this.HasHoming = controlClientPropertyBag.GetValue<DetectorControlPropertyId, bool>(DetectorControlPropertyId.IsHomingAvailable);

            // SingleOrDefault throws if two properties share the elevation path; when none exists
            // the limits stay at zero and the units stay null.
            var elevationProperty = controlClientPropertyBag.GetAvailableObjects().Where(p => p.FullPath == PropertyPath.Create<TiltPropertyId>(tiltBasePath, TiltPropertyId.Elevation)).SingleOrDefault();

            if (elevationProperty != null)
            {
                // Limits are taken only from a double range capability; any other capability
                // leaves MinimumElevation and MaximumElevation at zero.
                if (elevationProperty.Capability is CapabilityRange<double> elevationRange)
                {
                    this.MaximumElevation = elevationRange.Max;
                    this.MinimumElevation = elevationRange.Min;
                }
                ElevationUnits = elevationProperty.Units;
            }

            // Same lookup as for elevation; with no angle property the angle limits stay at zero
            // and AngleUnits stays null.
            var angleProperty = controlClientPropertyBag.GetAvailableObjects().Where(p => p.FullPath == PropertyPath.Create<TiltPropertyId>(tiltBasePath, TiltPropertyId.Angle)).SingleOrDefault();
            if (angleProperty != null)
            {
                if (angleProperty.Capability is CapabilityRange<double> angleRange)
                {
                    this.MaximumAngle = angleRange.Max;
                    this.MinimumAngle = angleRange.Min;
                }
                AngleUnits = angleProperty.Units;
            }

            // Created stopped; it only starts when a tilt movement change arrives in
            // ModifyUpdateTimer.
            positionUpdateTimer = new Timer(PositionUpdateTimerCallback, null, Timeout.Infinite, Timeout.Infinite);

            // Reads the current proximity state before subscribing, so the first notification does
            // not find it unset.
            this.UpdateProximityStateClear();

            // Subscribed last, so no change handler can run against a half-built helper.
            controlClientPropertyBag.PropertyChanged += ServerPropertyBag_PropertyChanged;
        }

        /// <summary>
        /// Indicates whether the system has a clear proximity state or not.
        /// </summary>
        /// <status>
        /// Alpha|Beta|Pink|Production
        /// </status>
        public bool ProximityStateClear
        {
            get { return proximityStateClear; }
            private set
            {
                if (proximityStateClear != value)
                {
                    proximityStateClear = value;
                    RaisePropertyChanged(nameof(ProximityStateClear));
                }
            }
        }

        /// <summary>
        /// Indicates the movement status of the tilt control.
        /// </summary>
        /// <status>
        /// Alpha|Beta|Pink|Production
        /// </status>
        public MovementActivity TiltMovementActivity => detectorControlClient.PropertyBag.GetValue<DetectorControlPropertyId, MovementActivity>(tiltBasePath, DetectorControlPropertyId.MovementActivity);

        /// <summary>
        /// Indicates the movement status of the insertion control.
        /// </summary>
        /// <status>
        /// Alpha|Beta|Pink|Production
        /// </status>
        public MovementActivity InsertionMovementActivity => detectorControlClient.PropertyBag.GetValue<DetectorControlPropertyId, MovementActivity>(insertionBasePath, DetectorControlPropertyId.MovementActivity);

        /// <summary>
        /// Indicates whether the detector has been sent to a homed physical position. This will effect the value of the angle, elevation and movement properties.
        /// </summary>
        public bool Homed => detectorControlClient.PropertyBag.GetValue<DetectorControlPropertyId, bool>(DetectorControlPropertyId.Homed);

        /// <summary>
        /// Gets the angle of the detector, relative to the homed position
        /// </summary>
        public double Angle => detectorControlClient.PropertyBag.GetValue<TiltPropertyId, double>(tiltBasePath, TiltPropertyId.Angle);

        /// <summary>
        /// Gets the elevation of the detector, relative to the homed position.
        /// </summary>
        public double Elevation => detectorControlClient.PropertyBag.GetValue<TiltPropertyId, double>(tiltBasePath, TiltPropertyId.Elevation);

        /// <summary>
        /// Gets the angle state of the detector.
        /// </summary>
        public TiltAngleState TiltAngleState => detectorControlClient.PropertyBag.GetValue<TiltPropertyId, TiltAngleState>(tiltBasePath, TiltPropertyId.State);


        /// <summary>
        /// Smallest tilt step the controller accepts, read live from the property bag and
        /// re-announced when the tilt MinimumStepSize changes.
        /// </summary>
        public double MinimumStepSize => detectorControlClient.PropertyBag.GetValue<TiltPropertyId, double>(tiltBasePath, TiltPropertyId.MinimumStepSize);

        /// <summary>
        /// Lower soft stop angle
        /// </summary>
        public double SoftStopAngle_Lower => detectorControlClient.PropertyBag.GetValue<TiltPropertyId, double>(tiltBasePath, TiltPropertyId.SoftStopLower);

        /// <summary>
        /// Upper soft stop angle
        /// </summary>
        public double SoftStopAngle_Upper => detectorControlClient.PropertyBag.GetValue<TiltPropertyId, double>(tiltBasePath, TiltPropertyId.SoftStopUpper);

        /// <summary>
        /// The state of the interlock associated with this tilt controller. Depending on this state certain operations may be restricted.
        /// </summary>
        public InterlockState InterlockState => detectorControlClient.PropertyBag.GetValue<InterlockPropertyId, InterlockState>(interlockBasePath, InterlockPropertyId.Status);

        /// <summary>
        /// The type of interlock provided by the tilt controller
        /// </summary>
        public InterlockType InterlockType
        {
            get
            {
                // The type arrives as a string and is matched including attributes; a value that
                // cannot be parsed yields the default InterlockType instead of throwing.
                if (EnumExtensions.TryParseIncludeAttributes<InterlockType>(detectorControlClient.PropertyBag.GetValue<InterlockPropertyId, string>(interlockBasePath, InterlockPropertyId.Type), out var type))
                {
                    return type;
                }

                return default(InterlockType);
            }
        }

        /// <summary>
        /// Provides the restrictions for each interlock state
        /// </summary>
        public IReadOnlyCollection<InterlockStateRestrictionInfo> InterlockStateRestrictions => detectorControlClient.PropertyBag.GetValue<InterlockPropertyId, ReadOnlyCollection<InterlockStateRestrictionInfo>>(interlockBasePath, InterlockPropertyId.InterlockStateRestrictions);

        /// <summary>
        /// Gets the maximum allowed elevation
        /// </summary>
        public double MaximumElevation { get; }

        /// <summary>
        /// Gets the minimum allowed elevation
        /// </summary>
        public double MinimumElevation { get; }

        /// <summary>
        /// Gets the units of elevation
        /// </summary>
        public string ElevationUnits { get; }

        /// <summary>
        /// Gets the maximum allowed angle
        /// </summary>
        public double MaximumAngle { get; }

        /// <summary>
        /// Gets the minimum allowed angle
        /// </summary>
        public double MinimumAngle { get; }

        /// <summary>
        /// Gets the units of angle
        /// </summary>
        public string AngleUnits { get; }

        /// <summary>
        /// Gets a value indicating if the positioning can be expected to remain valid over a full power cycle of the instrument
        /// </summary>
        public bool HasAbsolutePosition { get; }

        /// <summary>
        /// Gets a value indicating if the tilt control supports an interlock
        /// </summary>
        public bool HasInterlock { get; }

        /// <summary>
        /// Gets a value indicating if the tilt control has the ability to use a homed position
        /// </summary>
        public bool HasHoming { get; }

        public void HomeDetector()
        {
            detectorControlClient.HomeDetector();
        }
        /// <summary>
        /// Moves to the tilt angle to the top of the range
        /// </summary>
        /// <status>
        /// Alpha|Beta|Pink|Production
        /// </status>
        public void TiltUp()
        {
            detectorControlClient.TiltUp();
        }

        /// <summary>
        /// Moves the tilt to a specified angle.
        /// </summary>
        /// <param name="angle">Angle to tilt to</param>
        /// <status>
        /// Alpha|Beta|Pink|Production
        /// </status>
        public void TiltTo(double angle)
        {
            detectorControlClient.TiltTo(angle);
        }

        public void SetElevation(double position)
        {
            detectorControlClient.SetElevation(position);
        }

        public void TiltDown()
        {
            detectorControlClient.TiltDown();
        }

        public void StopTilt()
        {
            detectorControlClient.StopTilt();
        }

        public void SetTiltSoftStop()
        {
            detectorControlClient.SetTiltSoftStop();
        }

        #region IDisposable Implementation
        /// <summary>
        /// Disposes the provider
        /// </summary>
        /// <status>
        /// Alpha|Beta|Pink|Production
        /// </status>
        public void Dispose()
        {
            // Suppresses finalization even though this class declares no finalizer, so derived
            // types that add one stay correct.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Internal disposal
        /// </summary>
        /// <param name="disposing">Indicates whether calling from Dispose</param>
        /// <status>
        /// Alpha|Beta|Pink|Production
        /// </status>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // The timer and the event subscription are released only on an explicit Dispose; a
                // finalizer path must not touch them.
                if (disposing)
                {
                    positionUpdateTimer.Dispose();
                    // Unsubscribing stops the property bag from keeping this helper alive and
                    // calling into it after disposal.
                    controlClientPropertyBag.PropertyChanged -= ServerPropertyBag_PropertyChanged;
                }

                disposed = true;
            }
        }
        #endregion //IDisposable Implementation

        private void HandleInsertionServerPropertyChange(PropertyObjectChangedEventArgs e)
        {
            // Only MovementActivity is watched under Insertion; when insertion stops, the tilt
            // position may have changed, so Angle and Elevation are re-announced.
            if (Enum.TryParse<DetectorControlPropertyId>(e.FullPath.ChildPath, out var id) && DetectorControlPropertyId.MovementActivity == id)
            {
                RaisePropertyChanged(nameof(InsertionMovementActivity));
                // Unlike the tilt handler, this neither starts nor stops the position poll.
                var newMovementState = ConvertPropertyToMovementActivity(e.State);

                if (newMovementState == MovementActivity.Stopped)
                {
                    RaisePropertyChanged(nameof(Angle));
                    RaisePropertyChanged(nameof(Elevation));
                }
            }
        }

        private void HandleTiltServerPropertyChange(PropertyObjectChangedEventArgs e)
        {
            // The child name is tried as a tilt id first, then as a detector control id, because
            // both kinds of property sit under the Tilt root.
            if (Enum.TryParse<TiltPropertyId>(e.FullPath.ChildPath, out var id))
            {
                switch (id)
                {
                    case TiltPropertyId.State:
                        RaisePropertyChanged(nameof(TiltAngleState));
                        break;

                    case TiltPropertyId.SoftStopLower:
                        RaisePropertyChanged(nameof(SoftStopAngle_Lower));
                        break;

                    case TiltPropertyId.SoftStopUpper:
                        RaisePropertyChanged(nameof(SoftStopAngle_Upper));
                        break;

                    case TiltPropertyId.MinimumStepSize:
                        RaisePropertyChanged(nameof(MinimumStepSize));
                        break;

                    default:
                        break;
                }
            }
            else if (Enum.TryParse<DetectorControlPropertyId>(e.FullPath.ChildPath, out var detectorControlPropertyId))
            {
                if (DetectorControlPropertyId.MovementActivity == detectorControlPropertyId)
                {
                    var newMovementState = ConvertPropertyToMovementActivity(e.State);
                    // The timer is changed before the notification, so listeners reacting to
                    // TiltMovementActivity see the polling state that already matches it.
                    ModifyUpdateTimer(newMovementState);
                    RaisePropertyChanged(nameof(TiltMovementActivity));
                }
            }
        }

        private void HandleInterlockServerPropertyChange(PropertyObjectChangedEventArgs e)
        {
            if (Enum.TryParse<InterlockPropertyId>(e.FullPath.ChildPath, out var id))
            {
                try
                {
                    switch (id)
                    {
                        case InterlockPropertyId.Status:
                            RaisePropertyChanged(nameof(InterlockState));

                            break;
                        case InterlockPropertyId.Type:
                            RaisePropertyChanged(nameof(InterlockType));

                            break;
                        default:
                            break; ;
                    }
                }
                catch
                {
                    // Rethrown unchanged; the catch in ServerPropertyBag_PropertyChanged logs it.
                    throw;
                }
            }
        }

        private void ServerPropertyBag_PropertyChanged(object sender, PropertyObjectChangedEventArgs e)
        {
            // Each change is handled on a pool task, so the property bag's notifier never waits on
            // listeners; each task follows the one before, so changes are handled in the order the
            // bag raised them, though events arrive on any thread.
            this.updates = this.updates.ContinueWith(_ =>
            {
                try
                {
                    // StartsWith with ignore case means any root that begins with a base path name
                    // is routed to that handler.
                    if (e.FullPath.RootPath.StartsWith(tiltBasePath, StringComparison.OrdinalIgnoreCase))
                    {
                        HandleTiltServerPropertyChange(e);
                    }
                    else if (e.FullPath.RootPath.StartsWith(insertionBasePath, StringComparison.OrdinalIgnoreCase))
                    {
                        HandleInsertionServerPropertyChange(e);
                    }
                    else if (e.FullPath.RootPath.StartsWith(proximityBasePath, StringComparison.OrdinalIgnoreCase))
                    {
                        UpdateProximityStateClear();
                    }
                    else if (e.FullPath.RootPath.StartsWith(interlockBasePath, StringComparison.OrdinalIgnoreCase))
                    {
                        HandleInterlockServerPropertyChange(e);
                    }
                    else if (Enum.TryParse<DetectorControlPropertyId>(e.FullPath, out var id))
                    {
                        if (DetectorControlPropertyId.Homed == id)
                        {
                            RaisePropertyChanged(nameof(Homed));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure is logged with the path and raw state and swallowed, since nothing
                    // can catch it from a background task.
                    Log.Error(FormattableString.Invariant($"Failed to update value for {e.FullPath}: {e.State}"), ex);
                }
            }, CancellationToken.None, System.Threading.Tasks.TaskContinuationOptions.None, System.Threading.Tasks.TaskScheduler.Default);
        }

        /// <summary>
        /// Starts the 250 ms poll for any moving state and stops it for every other state,
        /// including Stopped and Unknown.
        /// </summary>
        private void ModifyUpdateTimer(MovementActivity movementActivity)
        {
            switch (movementActivity)
            {
                case MovementActivity.MovingToLimitSwitchInPositiveDirection:
                case MovementActivity.MovingToLimitSwitchInNegativeDirection:
                case MovementActivity.Moving:
                    lock (syncLock)
                    {
                        // Set by tilt movement states as well, so these flags record only whether
                        // a poll is running, not which axis moves.
                        detectorInsertionChanging = true;
                        positionUpdateTimer.Change(PositionUpdateIntervalInMs, PositionUpdateIntervalInMs);
                    }
                    break;

                case MovementActivity.Homing:
                case MovementActivity.MovingToLimitSwitchInNegativeDirectionForHoming:
                    lock (syncLock)
                    {
                        detectorTiltChanging = true;
                        positionUpdateTimer.Change(PositionUpdateIntervalInMs, PositionUpdateIntervalInMs);
                    }
                    break;

                case MovementActivity.Indeterminate:
                    lock (syncLock)
                    {
                        detectorTiltChanging = true;
                        detectorInsertionChanging = true;
                        positionUpdateTimer.Change(PositionUpdateIntervalInMs, PositionUpdateIntervalInMs);
                    }
                    break;

                default:
                    lock (syncLock)
                    {
                        // Both flags are cleared just before the check, so the condition always
                        // holds and any non moving state stops the timer.
                        detectorInsertionChanging = false;
                        detectorTiltChanging = false;
                        if (!detectorTiltChanging && !detectorInsertionChanging)
                        {
                            positionUpdateTimer.Change(Timeout.Infinite, Timeout.Infinite);
                        }
                    }

                    // A final announcement after the poll stops, so listeners see the resting
                    // position.
                    RaisePropertyChanged(nameof(Angle));
                    RaisePropertyChanged(nameof(Elevation));

                    break;
            }
        }

        /// <summary>
        /// Runs on a timer thread and may overlap a prior callback; it only announces, and
        /// listeners read live values from the property bag.
        /// </summary>
        private void PositionUpdateTimerCallback(object state)
        {
            RaisePropertyChanged(nameof(Angle));
            RaisePropertyChanged(nameof(Elevation));
        }

        private void UpdateProximityStateClear()
        {
            // Clear means no proximity alarm is active; the setter raises a change only when the
            // value flips.
            ProximityStateClear = !SaturnProximityControlHelper.AreAnyProximityAlarmsActive(detectorControlClient.PropertyBag);
        }

        private static MovementActivity ConvertPropertyToMovementActivity(object state)
        {
            // Anything that is not a string naming a MovementActivity member maps to Unknown,
            // which ModifyUpdateTimer treats as not moving.
            if (state is string stateString && Enum.TryParse<MovementActivity>(stateString, out var parsedState))
            {
                return parsedState;
            }
            else
            {
                return MovementActivity.Unknown;
            }
        }
    }
}
