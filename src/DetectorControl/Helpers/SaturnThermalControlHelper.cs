/*
 * Mirrors a detector's operating mode and state, interlock, vacuum, window and temperature
 * readings from the client's property bag into change-notifying properties, and writes mode
 * requests back to the bag. The constructor probes the bag once, setting a feature flag for each
 * optional group of paths it can read and seeding the current values. After that, each bag change
 * notification is queued onto one task chain held in updates, where the handler matches the path,
 * parses the value and pushes it through a setter that raises PropertyChanged only on a real
 * change. Temperatures and the failed-to-cool flag have no handler of their own; they are re-read
 * whenever the operating state changes. Dispose detaches from the bag and drops the client.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Operation;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Vacuum;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock;
using NORVOLOR.Mustang.Common;


using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Athena;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DetectorControl.Helpers
{
	public sealed class SaturnThermalControlHelper : NotificationBase, IDisposable
	{
		/// <summary>
		/// Logger named after the declaring type, used for failures that are caught and swallowed
		/// while reading or applying bag values.
		/// </summary>
		private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Root path of the detector node; most paths below are its children, keyed by the name of
		/// the matching Detector member, while the two interlock paths sit at the top level.
		/// </summary>
		private static readonly PropertyPath DetectorPropertiesPath =
			PropertyPath.Create(EdPropertyId.Detector);

		private static readonly PropertyPath ExtendedOperatingModeEnablePath =
			PropertyPath.Create<string>(DetectorPropertiesPath, nameof(NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Detector.ExtendedOperatingModeEnable));

		private static readonly PropertyPath OperatingModePath =
			PropertyPath.Create<string>(DetectorPropertiesPath, nameof(NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Detector.OperatingMode));

		private static readonly PropertyPath OperatingStatePath =
			PropertyPath.Create<string>(DetectorPropertiesPath, nameof(NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Detector.OperatingState));

		private static readonly PropertyPath VacuumStatePath =
			PropertyPath.Create<string>(DetectorPropertiesPath, nameof(NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Detector.VacuumState));

		private static readonly PropertyPath HasVacuumSensorPath =
			PropertyPath.Create<string>(DetectorPropertiesPath, nameof(NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Detector.HasVacuumSensor));

		/// <summary>
		/// Built from a property id rather than a member name; a true value here makes HasWindow
		/// false.
		/// </summary>
		private static readonly PropertyPath WindowlessPath =
			PropertyPath.Create(DetectorPropertiesPath, DetectorPropertyId.Windowless);

		private static readonly PropertyPath InterlockStatePath =
			PropertyPath.Create(InterlockPropertyId.InterlockState);

		private static readonly PropertyPath InterlockStateRestrictionsPath =
			PropertyPath.Create(InterlockPropertyId.InterlockStateRestrictions);

		private static readonly PropertyPath PresetSensorTemperaturePath =
			PropertyPath.Create<string>(DetectorPropertiesPath, nameof(NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Detector.PresetSensorTemperature));

		private static readonly PropertyPath ColdestSensorTemperaturePath =
			PropertyPath.Create<string>(DetectorPropertiesPath, nameof(NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Detector.ColdestSensorTemperature));
		
		private static readonly PropertyPath ShutdownFlagsPath =
			PropertyPath.Create<string>(DetectorPropertiesPath, nameof(NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Detector.ShutdownFlags));

		private static readonly PropertyPath TemperatureProfileModePath =
			PropertyPath.Create<string>(DetectorPropertiesPath, nameof(NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Detector.TemperatureProfileMode));

		/// <summary>
		/// Get-only with an initializer and never assigned in this class, so it always reports
		/// Full.
		/// </summary>
		public InterlockType InterlockType { get; } = InterlockType.Full;

		/// <summary>
		/// Set only in the constructor, and only when the interlock state path exists and reads; it
		/// does not change afterwards.
		/// </summary>
		public bool HasInterlock { get; }

		public SaturnThermalControlHelper(SaturnDetectorControlClient detectorControlClient)
		{
			this.detectorControlClient = detectorControlClient ?? throw new ArgumentNullException(nameof(detectorControlClient));

			// Subscribing before the initial reads means a change raised while they run is still
			// queued onto the update chain rather than missed.
			this.detectorControlClient.PropertyBag.PropertyChanged += ClientPropertyBag_PropertyChanged;

			// Extended mode
			if (this.detectorControlClient.PropertyBag.Contains(ExtendedOperatingModeEnablePath) &&
			    this.detectorControlClient.PropertyBag.TryGetValue(ExtendedOperatingModeEnablePath, out bool extendedOperatingModeEnabled))
			{
				// Reached only when the path exists and its value reads as bool; otherwise
				// HasExtendedOperatingMode stays false and the enabled value keeps its default of
				// false.
				HasExtendedOperatingMode = true;
				this.ExtendedOperatingModeEnabled = extendedOperatingModeEnabled;
			}

			// Operating mode
			if (this.detectorControlClient.PropertyBag.Contains(OperatingModePath) &&
			    this.detectorControlClient.PropertyBag.TryGetValue(OperatingModePath, out OperatingMode operatingMode))
			{
				HasOperatingMode = true;
				this.OperationMode = operatingMode;
			}

			// Operating state
			if (this.detectorControlClient.PropertyBag.Contains(OperatingStatePath) &&
			    this.detectorControlClient.PropertyBag.TryGetValue(OperatingStatePath, out OperatingState operatingState))
			{
				HasOperatingState = true;
				// HasTemperatureTracking is still false at this point, so the UpdateTemperatures
				// call inside this setter returns at once; the temperature block further down
				// seeds those values instead.
				this.OperationState = operatingState;
			}

			// Interlock
			if (this.detectorControlClient.PropertyBag.Contains(InterlockStatePath) &&
			    this.detectorControlClient.PropertyBag.TryGetValue(InterlockStatePath, out InterlockState interlockState))
			{
				HasInterlock = true;

				this.InterlockState = interlockState;

				// Restrictions are read only when an interlock state exists, and a failed read
				// leaves the empty array from the field initializer.
				if (this.detectorControlClient.PropertyBag.TryGetValue(InterlockStateRestrictionsPath,
					out ReadOnlyCollection<InterlockStateRestrictionInfo> restrictions))
				{
					this.InterlockStateRestrictions = restrictions;
				}
			}


			// Vacuum
			if (this.detectorControlClient.PropertyBag.Contains(HasVacuumSensorPath) &&
			    this.detectorControlClient.PropertyBag.TryGetValue(HasVacuumSensorPath, out this.vacuumSensorAvailable) &&
			    this.vacuumSensorAvailable == VacuumSensorAvailable.Available)
			{
				// With a sensor present but no readable state, VacuumStatus keeps its field
				// default rather than NotAvailable.
				if (this.detectorControlClient.PropertyBag.TryGetValue(VacuumStatePath, out VacuumState vacuumState))
				{
					this.VacuumStatus = vacuumState;
				}
			}
			else
			{
				// Reached when the sensor path is missing, unreadable or reports any value other
				// than Available.
				this.VacuumStatus = VacuumState.NotAvailable;
			}


			// --- --- ---
			// Window
			// --- --- ---
			const bool defaultHasWindow = true; // assume has window unless overriden by 'windowless'
			if (this.detectorControlClient.PropertyBag.Contains(WindowlessPath) &&
			    this.detectorControlClient.PropertyBag.TryGetValue(WindowlessPath, out bool windowless))
			{
				// Example: windowless true gives HasWindow false; a missing or unreadable path
				// falls back to the default of true.
				this.HasWindow = !windowless;
			}
			else
			{
				this.HasWindow = defaultHasWindow;
			}

			// --- --- ---
			// Temperature tracking
			// --- --- ---
			if (this.detectorControlClient.PropertyBag.Contains(PresetSensorTemperaturePath) &&
			    this.detectorControlClient.PropertyBag.Contains(ColdestSensorTemperaturePath) &&
			    this.detectorControlClient.PropertyBag.Contains(ShutdownFlagsPath) &&
			    this.detectorControlClient.PropertyBag.TryGetValue(PresetSensorTemperaturePath, out double presetSensorTemperature) &&
			    this.detectorControlClient.PropertyBag.TryGetValue(ColdestSensorTemperaturePath, out double coldestSensorTemperature) &&
			    this.detectorControlClient.PropertyBag.TryGetValue(ShutdownFlagsPath, out ShutdownFlags shutdownFlags))
			{
				// All three paths must exist and read before any value is taken, so tracking is
				// all or nothing, and HasTemperatureTracking gates every later refresh in
				// UpdateTemperatures.
				this.PresetSensorTemperature = presetSensorTemperature;
				this.ColdestSensorTemperature = coldestSensorTemperature;
				// HasFlag tests the single FailedToCool bit, so other shutdown bits set alongside
				// it do not change the result.
				this.FailedToCool = shutdownFlags.HasFlag(ShutdownFlags.FailedToCool);

				this.HasTemperatureTracking = true;
			}

			// --- --- ---
			// Temperature profile
			// --- --- ---
			if (this.detectorControlClient.PropertyBag.Contains(TemperatureProfileModePath) &&
			    this.detectorControlClient.PropertyBag.TryGetValue(TemperatureProfileModePath, out TemperatureProfileMode profileMode))
			{
				this.HasTemperatureProfileMode = true;
				this.TemperatureProfileMode = profileMode;
			}
		}

		/// <summary>
		/// Starts as an empty array, so readers get a collection even when the device has no
		/// interlock.
		/// </summary>
		public IReadOnlyCollection<InterlockStateRestrictionInfo> InterlockStateRestrictions
		{
			get => this.interlockStateRestrictions;
			private set
			{
				// Compared by reference: a new collection holding the same items still raises a
				// change.
				if (!ReferenceEquals(this.interlockStateRestrictions, value))
				{
					this.interlockStateRestrictions = value;
					this.RaisePropertyChanged(nameof(this.InterlockStateRestrictions));
				}
			}
		}

		public InterlockState InterlockState
		{
			get => this.interlockState;
			private set
			{
				if (this.interlockState != value)
				{
					this.interlockState = value;
					this.RaisePropertyChanged(nameof(this.InterlockState));
				}
			}
		}

		public bool HasExtendedOperatingMode { get; }
		public bool ExtendedOperatingModeEnabled
		{
			get => this.extendedOperatingModeEnabled;
			private set
			{
				if (this.extendedOperatingModeEnabled != value)
				{
					this.extendedOperatingModeEnabled = value;
					this.RaisePropertyChanged(nameof(this.ExtendedOperatingModeEnabled));
				}
			}
		}

		public bool HasOperatingMode { get; }
		public OperatingMode OperationMode
		{
			get => this.operationMode;
			private set
			{
				if (this.operationMode != value)
				{
					this.operationMode = value;
					this.RaisePropertyChanged(nameof(this.OperationMode));
				}
			}
		}

		public bool HasOperatingState { get; }
		public OperatingState OperationState
		{
			get => this.operationState;
			private set
			{
				if (this.operationState != value)
				{
					this.operationState = value;
					// Temperatures are refreshed before OperationState is announced, so a listener
					// for that change already reads the new temperature values; they change only
					// here after construction.
					UpdateTemperatures();
					this.RaisePropertyChanged(nameof(this.OperationState));
				}
			}
		}

		/// <summary>
		/// Derived from the value read in the constructor; it does not follow later bag changes.
		/// </summary>
		public bool HasVacuumSensor => this.vacuumSensorAvailable == VacuumSensorAvailable.Available;

		public VacuumState VacuumStatus
		{
			get => this.vacuumStatus;
			private set
			{
				if (this.vacuumStatus != value)
				{
					this.vacuumStatus = value;
					this.RaisePropertyChanged(nameof(this.VacuumStatus));
				}
			}
		}

		public bool HasWindow { get; }

		public double PresetSensorTemperature
		{
			get => this.presetSensorTemperature;
			private set
			{
				// Uses double inequality, so a NaN value compares unequal to itself and raises a
				// change on every assignment.
				if (this.presetSensorTemperature != value)
				{
					this.presetSensorTemperature = value;
					this.RaisePropertyChanged(nameof(this.PresetSensorTemperature));
				}
			}
		}
		public double ColdestSensorTemperature
		{
			get => this.coldestSensorTemperature;
			private set
			{
				if (this.coldestSensorTemperature != value)
				{
					this.coldestSensorTemperature = value;
					this.RaisePropertyChanged(nameof(this.ColdestSensorTemperature));
				}
			}
		}

		public bool FailedToCool
		{
			get => this.failedToCool;
			private set
			{
				if (this.failedToCool != value)
				{
					this.failedToCool = value;
					this.RaisePropertyChanged(nameof(this.FailedToCool));
				}
			}
		}

		public bool HasTemperatureTracking { get; }

		public bool HasTemperatureProfileMode { get; }
		public TemperatureProfileMode TemperatureProfileMode
		{
			get => this.temperatureProfileMode;
			private set
			{
				if (this.temperatureProfileMode != value)
				{
					this.temperatureProfileMode = value;
					this.RaisePropertyChanged(nameof(this.TemperatureProfileMode));
				}
			}
		}


		
		public void Dispose()
		{
			// The null check makes a second call a no-op; clearing the client also drops this
			// instance's reference to it.
			if (null != this.detectorControlClient)
			{
				this.detectorControlClient.PropertyBag.PropertyChanged -= ClientPropertyBag_PropertyChanged;
				this.detectorControlClient = null;
			}
		}

		public void EnterAutomaticMode()
		{
			// Only writes the request to the bag; OperationMode changes locally only if the bag
			// later reports a change on this path, which the handler then parses and applies.
			this.detectorControlClient.PropertyBag.SetValue(OperatingModePath, OperatingMode.Automatic);
		}

		public void EnterStandbyMode()
		{
			this.detectorControlClient.PropertyBag.SetValue(OperatingModePath, OperatingMode.Standby);
		}

		public void SetTemperatureProfileMode(TemperatureProfileMode profileMode)
		{
			// Unknown is refused before anything is written; any other value goes straight to the
			// bag, and TemperatureProfileMode later updates through the notification handler.
			if (profileMode == TemperatureProfileMode.Unknown)
			{
				throw new ArgumentException("Mode is unknown.", nameof(profileMode));
			}

			this.detectorControlClient.PropertyBag.SetValue(TemperatureProfileModePath, profileMode);
		}

		/// <summary>
		/// Pulls the three tracked values from the bag, each in its own try block, so one failed
		/// read is logged without stopping the others and leaves that property at its previous
		/// value.
		/// </summary>
		private void UpdateTemperatures()
		{
			if (!HasTemperatureTracking)
			{
				return;
			}

			try
			{
				this.PresetSensorTemperature = this.detectorControlClient.PropertyBag.GetValue<double>(PresetSensorTemperaturePath);
			}
			catch (Exception ex)
			{
				Log.Error(FormattableString.Invariant($"Failed to update value for {PresetSensorTemperaturePath}"), ex);
			}

			try
			{
				this.ColdestSensorTemperature = this.detectorControlClient.PropertyBag.GetValue<double>(ColdestSensorTemperaturePath);
			}
			catch (Exception ex)
			{
				Log.Error(FormattableString.Invariant($"Failed to update value for {ColdestSensorTemperaturePath}"), ex);
			}

			try
			{
				// Example: flags holding FailedToCool plus another bit give true; once the device
				// clears FailedToCool, the next operating-state change gives false.
				var shutdownFlags = this.detectorControlClient.PropertyBag.GetValue<ShutdownFlags>(ShutdownFlagsPath);
				this.FailedToCool = shutdownFlags.HasFlag(ShutdownFlags.FailedToCool);
			}
			catch (Exception ex)
			{
				Log.Error(FormattableString.Invariant($"Failed to update value for {ShutdownFlagsPath}"), ex);
			}
		}

		private void ClientPropertyBag_PropertyChanged(object sender, PropertyObjectChangedEventArgs e)
		{
			// Each bag notification is handled on a thread-pool task, so the setters and their
			// PropertyChanged events run off the caller's thread. Each task follows the one before,
			// so notifications are applied in the order the bag raised them. A subscriber that
			// touches the UI has to marshal back to it.
			this.updates = this.updates.ContinueWith(_ =>
			{

				try
				{
					// Paths are matched as strings ignoring case; notifications for paths not
					// listed here, such as the temperature, shutdown, window and vacuum sensor
					// paths, fall through and are ignored.
					if (string.Equals(e.FullPath, ExtendedOperatingModeEnablePath, StringComparison.OrdinalIgnoreCase))
					{
						// The state is turned to text first, so a null state throws before
						// parsing; bool.Parse takes True or False in any letter case and throws on
						// anything else, and both failures end in the catch below with the
						// property unchanged.
						this.ExtendedOperatingModeEnabled = bool.Parse(e.State.ToString());
					}
					else if (string.Equals(e.FullPath, OperatingModePath, StringComparison.OrdinalIgnoreCase))
					{
						// Enum.Parse takes a member name or a numeric string; with no ignore-case
						// flag, names must match case exactly.
						this.OperationMode = (OperatingMode)Enum.Parse(typeof(OperatingMode), e.State.ToString());
					}
					else if (string.Equals(e.FullPath, OperatingStatePath, StringComparison.OrdinalIgnoreCase))
					{
						this.OperationState = (OperatingState)Enum.Parse(typeof(OperatingState), e.State.ToString());
					}
					else if (string.Equals(e.FullPath, VacuumStatePath, StringComparison.OrdinalIgnoreCase))
					{
						this.VacuumStatus = (VacuumState)Enum.Parse(typeof(VacuumState), e.State.ToString());
					}
					else if (string.Equals(e.FullPath, InterlockStatePath, StringComparison.OrdinalIgnoreCase))
					{
						this.InterlockState = (InterlockState)Enum.Parse(typeof(InterlockState), e.State.ToString());
					}
					else if (string.Equals(e.FullPath, InterlockStateRestrictionsPath, StringComparison.OrdinalIgnoreCase))
					{
						// Cast without conversion: a state of another type throws
						// InvalidCastException into the catch, while a null state is stored as
						// null.
						this.InterlockStateRestrictions = (ReadOnlyCollection<InterlockStateRestrictionInfo>)e.State;
					}
					else if (string.Equals(e.FullPath, TemperatureProfileModePath, StringComparison.OrdinalIgnoreCase))
					{
						this.TemperatureProfileMode = (TemperatureProfileMode)Enum.Parse(typeof(TemperatureProfileMode), e.State.ToString());
					}
				}
				catch (Exception ex)
				{
					// Errors are logged and swallowed, so one bad value leaves its property
					// unchanged and the task still completes normally.
					Log.Error(FormattableString.Invariant($"Failed to update value for {e.FullPath}: {e.State}"), ex);
				}
			}, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
		}

		#region Private Member Variables
		private SaturnDetectorControlClient detectorControlClient;
		/// <summary>
		/// Tail of the notification chain; each handler call replaces it with a continuation of
		/// itself. Passing TaskScheduler.Default keeps that work on the thread pool instead of
		/// whatever scheduler is current when the event fires.
		/// </summary>
		private Task updates = Task.CompletedTask;
		private bool extendedOperatingModeEnabled;
		private OperatingMode operationMode;
		private OperatingState operationState;
		private TemperatureProfileMode temperatureProfileMode;
		private VacuumState vacuumStatus;
		/// <summary>
		/// Written directly by TryGetValue in the constructor and read by HasVacuumSensor.
		/// </summary>
		private VacuumSensorAvailable vacuumSensorAvailable;
		private InterlockState interlockState;
		private double presetSensorTemperature;
		private double coldestSensorTemperature;
		private bool failedToCool;
		private IReadOnlyCollection<InterlockStateRestrictionInfo> interlockStateRestrictions = Array.Empty<InterlockStateRestrictionInfo>();
		#endregion
	}
}
