/*
 * Mirrors three beam-control values (external control, scan area voltages and scan voltage limits)
 * in both directions between this notifying object and the OEM simulator control client's property
 * bag. The constructor reads the starting values from the bag, then subscribes to its own
 * PropertyChanged and to the bag's. A bag change is queued behind earlier ones and applied through
 * the public setters with a flag raised. A local change is written to the bag only when that flag
 * is down. Dispose removes both handlers.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Common;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSimulator.Helper
{
    public sealed class OemSimulatorConfigurationHelper : NotificationBase, IOemSimulatorConfigurationHelper
    {
        private readonly OemSimulatorControlClient controlClient;

        /// <summary>
        /// Guards receivingPropertyChangedUpdate and makes a local change wait while a server
        /// update is being applied.
        /// </summary>
        private readonly object receivingPropertyChangedUpdateLockObject = new object();

        private bool disposedValue;
        private bool externalControl;
        /// <summary>
        /// True only while a queued server update runs its setter.
        /// </summary>
        private bool receivingPropertyChangedUpdate;
        private ScanAreaVoltages scanAreaVoltages;
        private ScanVoltageLimits scanVoltageLimits;
        /// <summary>
        /// Tail of the server update chain; it starts completed so the first update runs at once.
        /// </summary>
        private Task serverUpdates = Task.CompletedTask;

        public OemSimulatorConfigurationHelper(OemSimulatorControlClient oemSimulatorControlClient)
        {
            this.controlClient = oemSimulatorControlClient;
            // Values go straight into the fields before any handler is attached, so no
            // PropertyChanged is raised and nothing is written back to the bag.
            this.externalControl = this.controlClient.PropertyBag.GetValue<BeamControlPropertyId, bool>(BeamControlPropertyId.ExternalControl);
            this.scanAreaVoltages = this.controlClient.PropertyBag.GetValue<BeamControlPropertyId, ScanAreaVoltages>(BeamControlPropertyId.ScanAreaVoltages);
            this.scanVoltageLimits = this.controlClient.PropertyBag.GetValue<BeamControlPropertyId, ScanVoltageLimits>(BeamControlPropertyId.ScanVoltageLimits);

            this.PropertyChanged += this.OnClientPropertyChanged;
            this.controlClient.PropertyBag.PropertyChanged += this.OnServerPropertyChanged;
        }

        #region Server Property Changed

        /// <summary>
        /// Server notifications are handed to the thread pool, so the property bag's event thread
        /// is not blocked while the lock is taken. Each one follows the previous one, so they are
        /// applied in the order they came.
        /// </summary>
        private async void OnServerPropertyChanged(object sender, PropertyObjectChangedEventArgs ea)
        {
            await this.HandleServerPropertyChangedAsync(sender, ea).ConfigureAwait(true);
        }

        /// <summary>
        /// Sets the receivingPropertyChangedUpdate flag is used to avoid passing back an update to the server that is then wasted.
        /// </summary>
        private async Task HandleServerPropertyChangedAsync(object sender, PropertyObjectChangedEventArgs ea)
        {
            // Each call appends a continuation to the current tail and makes it the new tail.
            // TaskContinuationOptions.None runs it whether the previous step completed, faulted or
            // was cancelled, and TaskScheduler.Default puts it on the thread pool.
            await (this.serverUpdates = this.serverUpdates.ContinueWith(_ =>
            {
                lock (this.receivingPropertyChangedUpdateLockObject)
                {
                    // A setter that raises PropertyChanged on this thread runs
                    // OnClientPropertyChanged, which re-enters this lock (Monitor locks are
                    // reentrant), finds the flag true and skips SetValue. For example, a server
                    // push of ExternalControl true over a local false updates the field and
                    // notifies listeners but sends nothing back.
                    this.receivingPropertyChangedUpdate = true;
                    this.HandleServerPropertyChanged(sender, ea);
                    this.receivingPropertyChangedUpdate = false;
                }
            },
            CancellationToken.None,
            TaskContinuationOptions.None,
            TaskScheduler.Default)).ConfigureAwait(true);
        }

        private void HandleServerPropertyChanged(object sender, PropertyObjectChangedEventArgs ea)
        {
            // FullPath is parsed as a BeamControlPropertyId name, and paths that match no name are
            // ignored.
            if (Enum.TryParse<BeamControlPropertyId>(ea.FullPath, out var property))
            {
                this.HandleServerPropertyChanged(property, ea);
            }
        }

        /// <summary>
        /// Property ids other than these three are ignored. State must hold the matching type, or
        /// the cast throws.
        /// </summary>
        private void HandleServerPropertyChanged(BeamControlPropertyId property, PropertyObjectChangedEventArgs ea)
        {
            switch (property)
            {
                case BeamControlPropertyId.ExternalControl:
                    this.ExternalControl = (bool)ea.State;
                    break;
                case BeamControlPropertyId.ScanAreaVoltages:
                    this.ScanAreaVoltages = (ScanAreaVoltages)ea.State;
                    break;
                case BeamControlPropertyId.ScanVoltageLimits:
                    this.ScanVoltageLimits = (ScanVoltageLimits)ea.State;
                    break;
            }
        }
        #endregion Server Property Changed

        #region Client Property Changed
        private void OnClientPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs ea)
        {
            // The names raised by the setters match enum member names, so "ScanAreaVoltages"
            // parses to BeamControlPropertyId.ScanAreaVoltages. Any other property name is
            // ignored.
            if (Enum.TryParse<BeamControlPropertyId>(ea.PropertyName, out var property))
            {
                this.OnClientPropertyChanged(property);
            }
        }

        private void OnClientPropertyChanged(BeamControlPropertyId property)
        {
            // The flag is read under the same lock that server updates hold, so a local change on
            // another thread waits until a running server update is finished.
            lock (this.receivingPropertyChangedUpdateLockObject)
            {
                if (!this.receivingPropertyChangedUpdate)
                {
                    switch (property)
                    {
                        case BeamControlPropertyId.ExternalControl:
                            // Sends the property's current value as read now, not a value carried
                            // by the event.
                            this.controlClient.PropertyBag.SetValue(property, this.ExternalControl);
                            break;
                        case BeamControlPropertyId.ScanAreaVoltages:
                            this.controlClient.PropertyBag.SetValue(property, this.ScanAreaVoltages);
                            break;
                        case BeamControlPropertyId.ScanVoltageLimits:
                            this.controlClient.PropertyBag.SetValue(property, this.ScanVoltageLimits);
                            break;
                    }
                }
            }
        }
        #endregion Client Property Changed
        public bool ExternalControl

{
            get
            {
                return this.externalControl;
            }

            set
            {
                // Only a real change raises PropertyChanged, so setting the current value sends
                // nothing to the bag.
                if (value != this.externalControl)
                {
                    this.externalControl = value;
                    this.RaisePropertyChanged(nameof(this.ExternalControl));
                }
            }
        }
        public ScanAreaVoltages ScanAreaVoltages
        {
            get
            {
                return this.scanAreaVoltages;
            }

            set
            {
                // Whether two voltage sets count as different depends on the != operator of
                // ScanAreaVoltages.
                if (value != this.scanAreaVoltages)
                {
                    this.scanAreaVoltages = value;
                    this.RaisePropertyChanged(nameof(this.ScanAreaVoltages));
                }
            }
        }

        public ScanVoltageLimits ScanVoltageLimits
        {
            get
            {
                return this.scanVoltageLimits;
            }

            set
            {
                // Whether two limit sets count as different depends on the != operator of
                // ScanVoltageLimits.
                if (value != this.scanVoltageLimits)
                {
                    this.scanVoltageLimits = value;
                    this.RaisePropertyChanged(nameof(this.ScanVoltageLimits));
                }
            }
        }

        private void Dispose(bool disposing)
        {
            // disposedValue makes repeated Dispose calls do nothing; the control client itself is
            // left open.
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // Server updates already queued on serverUpdates can still run after this, but
                    // they no longer trigger writes back to the bag because the local handler is
                    // removed too.
                    this.controlClient.PropertyBag.PropertyChanged -= this.OnServerPropertyChanged;
                    this.PropertyChanged -= this.OnClientPropertyChanged;
                }

                this.disposedValue = true;
            }
        }
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "This class is sealed")]
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
