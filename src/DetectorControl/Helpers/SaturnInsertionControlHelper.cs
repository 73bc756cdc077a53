using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Insertion;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock;
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Utilities;
using static System.FormattableString;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DetectorControl.Helpers
{
    /// <summary>
    /// Saturn insertion control helper
    /// </summary>
    public class SaturnInsertionControlHelper : NotificationBase, ISaturnInsertionControlHelper
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly PropertyPath proximityBasePath = PropertyPath.Create<string>("Proximity");
        private static readonly PropertyPath insertionBasePath = PropertyPath.Create<string>("Insertion");
        private static readonly PropertyPath tiltBasePath = PropertyPath.Create<string>("Tilt");
        private static readonly PropertyPath interlockBasePath = PropertyPath.Create<string>("Interlock");

        private readonly SaturnDetectorControlClient detectorControlClient;
        private readonly IPropertyBag controlClientPropertyBag;
        private readonly Timer positionUpdateTimer;
        private Task updates = Task.CompletedTask;
        private const int PositionUpdateIntervalInMs = 250;

        private bool proximityStateClear;
        private bool disposed;

        /// <summary>
        /// Create instance of <see cref="SaturnInsertionControlHelper"/>
        /// </summary>
        /// <param name="detectorControlClient"></param>
        public SaturnInsertionControlHelper(SaturnDetectorControlClient detectorControlClient)
        {
            if (detectorControlClient == null)
            {
                throw new ArgumentNullException(nameof(detectorControlClient));
            }

            this.detectorControlClient = detectorControlClient;

            controlClientPropertyBag = detectorControlClient.PropertyBag;

            HasInsertion = controlClientPropertyBag.GetValue<DetectorControlPropertyId, bool>(DetectorControlPropertyId.InsertionSupported);
            HasTilt = controlClientPropertyBag.GetValue<DetectorControlPropertyId, bool>(DetectorControlPropertyId.TiltSupported);
            // Interlock support is always reported, without reading the bag.
            HasInterlock = true;
            HasAbsolutePosition = controlClientPropertyBag.GetValue<InsertionPropertyId, bool>(insertionBasePath, InsertionPropertyId.AbsolutePositionSupported);
            HasHoming = controlClientPropertyBag.GetValue<DetectorControlPropertyId, bool>(DetectorControlPropertyId.HomingSupported);

            // SingleOrDefault yields null when no object has this path and throws when more than
            // one does.
            PropertyObjectInfo insertionPositionPropertyObject = controlClientPropertyBag.GetAvailableObjects().Where(p => p.FullPath == PropertyPath.Create(insertionBasePath, InsertionPropertyId.Position)).SingleOrDefault();

            // Without a Position object, MaximumPosition and MinimumPosition stay 0 and
            // PositionUnits stays null. With a capability that is not a CapabilityRange<double>,
            // only the limits stay 0.
            if (insertionPositionPropertyObject != null)
            {
                if (insertionPositionPropertyObject.Capability is CapabilityRange<double> positionCapabilityRange)
                {
                    MaximumPosition = positionCapabilityRange.Max;
                    MinimumPosition = positionCapabilityRange.Min;
                }

                PositionUnits = insertionPositionPropertyObject.Units;
            }

            // Created stopped. Polling begins only when a MovementState change arrives, so an axis
            // already moving at construction is not polled until its next movement state change.
            positionUpdateTimer = new Timer(PositionUpdateTimerCallback, null, Timeout.Infinite, Timeout.Infinite);

            // Sets the initial flag before subscribing. The field starts false, so a clear state
            // raises one notification here, before anyone can have subscribed.
            UpdateProximityStateClear();

            // Subscribed last so no change handler runs against a half-built helper.
            controlClientPropertyBag.PropertyChanged += ServerPropertyBag_PropertyChanged;
        }

        /// <summary>
        /// Indicates whether all proximity alarms are clear.
        /// </summary>
        public bool ProximityStateClear
        {
            get => proximityStateClear;

            private set
            {
                // Raises only on an actual change, so repeated proximity updates with the same
                // outcome stay silent.
                if (proximityStateClear != value)
                {
                    proximityStateClear = value;
                    RaisePropertyChanged(nameof(ProximityStateClear));
                }
            }
        }

        /// <summary>
        /// Insertion movement activity
        /// </summary>
        public MovementActivity InsertionMovementActivity => detectorControlClient.PropertyBag.GetValue<DetectorControlPropertyId, MovementActivity>(insertionBasePath, DetectorControlPropertyId.MovementState);

        /// <summary>
        /// Tilt movement activity
        /// </summary>
        public MovementActivity TiltMovementActivity => detectorControlClient.PropertyBag.GetValue<DetectorControlPropertyId, MovementActivity>(tiltBasePath, DetectorControlPropertyId.MovementState);

        /// <summary>
        /// Indicates if the detector is homed and ready to operate
        /// </summary>
        public bool Homed => detectorControlClient.PropertyBag.GetValue<DetectorControlPropertyId, bool>(DetectorControlPropertyId.Homed);

        /// <summary>
        /// Represents the position of the detector along insertion direction
        /// </summary>
        public double Position => detectorControlClient.PropertyBag.GetValue<InsertionPropertyId, double>(insertionBasePath, InsertionPropertyId.Position);

        /// <summary>
        /// Distance from tilt point to zero position of insertion
        /// </summary>
        public double ZeroOffsetFromTiltPoint => detectorControlClient.PropertyBag.GetValue<InsertionPropertyId, double>(insertionBasePath, InsertionPropertyId.ZeroOffsetFromTiltPoint);

        /// <summary>
        /// Represents the state of insertion whether it is inside or outside of the X-Ray cone
        /// </summary>
        public InsertionPositionState PositionState => detectorControlClient.PropertyBag.GetValue<InsertionPropertyId, InsertionPositionState>(insertionBasePath, InsertionPropertyId.PositionState);

        /// <summary>
        /// The <see cref="InterlockState"/> of the detector control.
        /// </summary>
        public InterlockState InterlockState => detectorControlClient.PropertyBag.GetValue<InterlockPropertyId, InterlockState>(interlockBasePath, InterlockPropertyId.State);

        /// <summary>
        /// The <see cref="InterlockStateRestrictions"/> of the detector control.
        /// </summary>
        public IReadOnlyCollection<InterlockStateRestrictionInfo> InterlockStateRestrictions => detectorControlClient.PropertyBag.GetValue<InterlockPropertyId, ReadOnlyCollection<InterlockStateRestrictionInfo>>(interlockBasePath, InterlockPropertyId.StateRestrictions);

        /// <summary>
        /// Gets the current <see cref="InterlockType"/> of the detector control.
        /// </summary>
        public InterlockType InterlockType => detectorControlClient.PropertyBag.GetValue<InterlockPropertyId, string>(interlockBasePath, InterlockPropertyId.Type).TryParseIncludeAttributes<InterlockType>(out var type) ? type : InterlockType.None;

        /// <summary>
        /// Represents minimum amount of linear motor move increments
        /// </summary>
        public double MinimumStepSize => detectorControlClient.PropertyBag.GetValue<InsertionPropertyId, double>(insertionBasePath, InsertionPropertyId.MinStepSize);

        /// <summary>
        /// Represents <see cref="MovementActivity.Homing"/> position
        /// </summary>
        public double ReferencePosition => detectorControlClient.PropertyBag.GetValue<InsertionPropertyId, double>(insertionBasePath, InsertionPropertyId.ReferencePosition);

        /// <summary>
        /// Maximum position value
        /// </summary>
        public double MaximumPosition { get; }

        /// <summary>
        /// Minimum position value
        /// </summary>
        public double MinimumPosition { get; }

        /// <summary>
        /// Units in which position is measured
        /// </summary>
        public string PositionUnits { get; }

        /// <summary>
        /// Tells whether insertion can move to absolue position or not
        /// </summary>
        public bool HasAbsolutePosition { get; }

        /// <summary>
        /// The system configuration verification is not currently supported. So, this is false by default.
        /// </summary>
        public bool HasSystemConfigurationVerification => false;

        /// <summary>
        /// The system configuration verification is not currently supported. So, this is false by default.
        /// </summary>
        public bool IsSystemConfigurationVerified => false;

        /// <summary>
        /// tells whether insertion has homing support or not
        /// </summary>
        public bool HasHoming { get; }

        /// <summary>
        ///  tells whether insertion has interlock support or not
        /// </summary>
        public bool HasInterlock { get; }

        /// <summary>
        /// tells whether tilt is supported or not
        /// </summary>
        public bool HasTilt { get; }

        /// <summary>
        /// tells whether insertion control is supported or not
        /// </summary>
        public bool HasInsertion { get; }

        /// <summary>
        /// tells whether Insertion has Soft stops or not
        /// </summary>
        public bool HasSoftStops => true;

        /// <summary>
        /// Will home the detector
        /// </summary>
        public void HomeDetector() => detectorControlClient.HomeDetector();

        /// <summary>
        /// Will move the insertion linear motor to the position that optimizes X-Ray attenuation
        /// </summary>
        public void Insert() => detectorControlClient.Insert();

        /// <summary>
        /// Will move the insertion linear motor to the specified position
        /// </summary>
        public void InsertTo(double position) => detectorControlClient.InsertTo(position);

        /// <summary>
        /// Moves insertion linear motor away from X-Ray field, outside the cone
        /// </summary>
        public void Retract() => detectorControlClient.Retract();

        /// <summary>
        /// Stops the insertion movement
        /// </summary>
        public void StopInsertion() => detectorControlClient.StopInsertion();

        /// <summary>
        /// Resets all soft stops position limits
        /// </summary>
        public void ClearSoftStops() => detectorControlClient.ClearSoftStops();

        /// <summary>
        /// Will set insertion soft stop position limit
        /// </summary>
        public void SetInsertionSoftStop() => detectorControlClient.SetInsertionSoftStop();

        [SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity", Justification = "switch statement")]
        private void HandleInsertionServerPropertyChange(PropertyObjectChangedEventArgs e)
        {
            // Enum.TryParse also accepts numeric strings. Once a child path parses as an
            // InsertionPropertyId this method returns, even for unlisted ids, so the MovementState
            // check below only sees child paths that do not parse as InsertionPropertyId.
            if (Enum.TryParse(e.FullPath.ChildPath, out InsertionPropertyId property))
            {
                switch (property)
                {
                    case InsertionPropertyId.PositionState:
                        RaisePropertyChanged(nameof(PositionState));
                        return;

                    case InsertionPropertyId.ReferencePosition:
                        RaisePropertyChanged(nameof(ReferencePosition));
                        return;

                    case InsertionPropertyId.MinStepSize:
                        RaisePropertyChanged(nameof(MinimumStepSize));
                        return;

                    // Position changes land here and raise nothing. Position is refreshed by the
                    // polling timer while moving and once when movement ends, so its notifications
                    // come at most every 250 ms.
                    default:
                        return;
                }
            }

            if (Enum.TryParse(e.FullPath.ChildPath, out DetectorControlPropertyId detectorControlProperty) && detectorControlProperty == DetectorControlPropertyId.MovementState)
            {
                // Polling is switched from the state carried in the event, not from a fresh read
                // of the bag.
                UpdatePositionUpdateTimer(ConvertPropertyToMovementActivity(e.State));
                RaisePropertyChanged(nameof(InsertionMovementActivity));

                // For Stopped, Position was already raised once in UpdatePositionUpdateTimer, so
                // listeners get it twice.
                if (ConvertPropertyToMovementActivity(e.State) == MovementActivity.Stopped)
                {
                    RaisePropertyChanged(nameof(Position));
                }
            }
        }

        private void HandleTiltServerPropertyChange(PropertyObjectChangedEventArgs e)
        {
            if (Enum.TryParse(e.FullPath.ChildPath, out DetectorControlPropertyId property) && property == DetectorControlPropertyId.MovementState)
            {
                RaisePropertyChanged(nameof(TiltMovementActivity));
            }
        }

        [SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity", Justification = "switch statement")]
        private void HandleInterlockServerPropertyChange(PropertyObjectChangedEventArgs e)
        {
            if (Enum.TryParse(e.FullPath.ChildPath, out InterlockPropertyId property))
            {
                try
                {
                    switch (property)
                    {
                        case InterlockPropertyId.State:
                            RaisePropertyChanged(nameof(InterlockState));
                            break;

                        case InterlockPropertyId.StateRestrictions:
                            RaisePropertyChanged(nameof(InterlockStateRestrictions));
                            break;

                        case InterlockPropertyId.Type:
                            RaisePropertyChanged(nameof(InterlockType));
                            break;
                    }
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The work runs on a thread-pool thread, not on the thread that raised the bag event, so
        /// this helper's own PropertyChanged is raised from there.
        /// </summary>
        private void ServerPropertyBag_PropertyChanged(object sender, PropertyObjectChangedEventArgs e)
        {
            // Each change is handled after the one before, in the order the bag raised them.
            updates = updates.ContinueWith(_ =>
             {
                 // Failures are logged here rather than left on the task. Each continuation runs
                 // whatever its predecessor's outcome, so one failed change never blocks later
                 // ones.
                 try
                 {
                     // Roots are matched by case-insensitive prefix and the first match wins, so
                     // the order insertion, tilt, proximity, interlock decides where a root
                     // matching more than one of them goes.
                     if (e.FullPath.RootPath.StartsWith(insertionBasePath, StringComparison.OrdinalIgnoreCase))
                     {
                         HandleInsertionServerPropertyChange(e);
                         return;
                     }

                     if (e.FullPath.RootPath.StartsWith(tiltBasePath, StringComparison.OrdinalIgnoreCase))
                     {
                         HandleTiltServerPropertyChange(e);
                         return;
                     }

                     if (e.FullPath.RootPath.StartsWith(proximityBasePath, StringComparison.OrdinalIgnoreCase))
                     {
                         UpdateProximityStateClear();
                         return;
                     }

                     if (e.FullPath.RootPath.StartsWith(interlockBasePath, StringComparison.OrdinalIgnoreCase))
                     {
                         HandleInterlockServerPropertyChange(e);
                         return;
                     }

                     // Reached only for roots outside the four groups above.
                     if (Enum.TryParse(e.FullPath, out DetectorControlPropertyId property) && property == DetectorControlPropertyId.Homed)
                     {
                         RaisePropertyChanged(nameof(Homed));
                     }
                 }
                 catch (Exception ex)
                 {
                     Log.Error(Invariant($"Failed to update value for {e.FullPath}: {e.State}"), ex);
                 }
             }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
        }

        private void UpdatePositionUpdateTimer(MovementActivity movementActivity)
        {
            // Polling runs only in these four activities, raising Position every 250 ms, four
            // times a second. Any other activity, including the Idle fallback for an unreadable
            // state, stops polling and raises Position once.
            if (movementActivity == MovementActivity.Moving || movementActivity == MovementActivity.Decontaminating ||
                movementActivity == MovementActivity.Homing || movementActivity == MovementActivity.EnteringService)
            {
                // Changing an already running timer restarts the 250 ms count, so repeated moving
                // states push the next tick back.
                _ = positionUpdateTimer.Change(PositionUpdateIntervalInMs, PositionUpdateIntervalInMs);
            }
            else
            {
                _ = positionUpdateTimer.Change(Timeout.Infinite, Timeout.Infinite);
                RaisePropertyChanged(nameof(Position));
            }
        }

        private void PositionUpdateTimerCallback(object state)
        {
            // Runs on a timer thread and may overlap a continuation that is raising other
            // notifications.
            RaisePropertyChanged(nameof(Position));
        }

        private void UpdateProximityStateClear()
        {
            ProximityStateClear = !SaturnProximityControlHelper.AreAnyProximityAlarmsActive(detectorControlClient.PropertyBag);
        }

        private static MovementActivity ConvertPropertyToMovementActivity(object state)
        {
            // A state that is not a string, or not a MovementActivity name, counts as Idle, which
            // stops position polling.
            return state is string strState && Enum.TryParse(strState, out MovementActivity result) ? result : MovementActivity.Idle;
        }

        /// <summary>
        /// Dispose object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose object
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Continuations already queued in updates and a timer callback already running
                    // are not waited for and may still raise notifications after this.
                    positionUpdateTimer.Dispose();
                    controlClientPropertyBag.PropertyChanged -= ServerPropertyBag_PropertyChanged;
                }

                disposed = true;
            }
        }
    }
}
