/*
 * Keeps a two-way copy of the beam control configuration held in the client's property bag. The
 * constructor reads the starting values, server changes are applied to local properties, and local
 * changes to selected properties go back to the bag. Server changes are queued as ordered
 * thread-pool continuations and applied under a lock with a flag set. That flag lets the
 * client-side PropertyChanged handler tell an echo of a server change from a local edit.
 * MainsSyncMode and ExternalControl write to the bag from their setters. The mapping pixel sync
 * output and the two voltage settings are written back by the helper's own PropertyChanged
 * handler.
 */
namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl.Helper
{
    #region

    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;
    using Mustang.Acquisition.CommonData.Saturn.BeamControl;
    using Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
    using Mustang.Acquisition.CommonData.Saturn.PropertyBag;
    using Mustang.Common;

    #endregion

    public sealed class BeamControlConfigurationHelper : NotificationBase, IBeamControlConfigurationHelper
    {
        #region Fields

        private readonly BeamControlControlClient controlClient;
        /// <summary>
        /// Both server updates and client-side write-backs take this lock, so the two never
        /// interleave.
        /// </summary>
        private readonly object receivingPropertyChangedUpdateLockObject = new object();
        private bool disposedValue;
        private bool hasMappingPixelSyncOut;
        private MainsSyncMode mainsSyncMode;
        private bool mappingPixelSyncOutEnable;

        /// <summary>
        /// True only while a server change is being applied. During that time
        /// OnClientPropertyChanged writes nothing to the bag, which stops a server value from being
        /// echoed back to the server.
        /// </summary>
        private bool receivingPropertyChangedUpdate;

        private ScanAreaVoltages scanAreaVoltages;

        private ScanVoltageLimits scanVoltageLimits;

        /// <summary>
        /// Tail of the chain of server updates. It starts completed, so the first change runs at
        /// once. Each update is chained with no continuation options, so an update still runs after
        /// an earlier one has thrown.
        /// </summary>
        private Task serverUpdates = Task.CompletedTask;

        #endregion

        #region Constructors

        public BeamControlConfigurationHelper(BeamControlControlClient beamControlClient)
        {
            this.controlClient = beamControlClient;
            // Checked once. Whether the bag has this property fixes HasMappingPixelSyncOut for the
            // helper's lifetime and decides whether the value is read below.
            this.hasMappingPixelSyncOut =
                this.controlClient.PropertyBag.Contains(
                    PropertyPath.Create(BeamControlPropertyId.MappingPixelSyncOutEnable));
            this.mainsSyncMode = this.controlClient.PropertyBag
                                     .GetValue<BeamControlPropertyId, MainsSyncMode>(BeamControlPropertyId
                                                                                         .MainsSyncMode);
            // Without the property the value stays false and is never read from the bag.
            this.mappingPixelSyncOutEnable = this.hasMappingPixelSyncOut
                                                 ? this.controlClient.PropertyBag
                                                       .GetValue<BeamControlPropertyId, bool>(BeamControlPropertyId
                                                                                                  .MappingPixelSyncOutEnable)
                                                 : false;

            this.scanAreaVoltages = this.controlClient.PropertyBag
                                        .GetValue<BeamControlPropertyId, ScanAreaVoltages>(BeamControlPropertyId
                                                                                               .ScanAreaVoltages);
            this.scanVoltageLimits = this.controlClient.PropertyBag
                                         .GetValue<BeamControlPropertyId, ScanVoltageLimits>(BeamControlPropertyId
                                                                                                 .ScanVoltageLimits);

            // Read once; no server change case updates it later.
            this.TargetComponentInfo = this.controlClient.PropertyBag
                                           .GetValue<BeamControlPropertyId, TargetComponentInfo>(BeamControlPropertyId
                                                                                                     .TargetComponentInfo);

            // Listening to its own PropertyChanged is how the voltage settings and the mapping
            // pixel sync output reach the bag, since their setters only store and notify.
            this.PropertyChanged += this.OnClientPropertyChanged;
            this.controlClient.PropertyBag.PropertyChanged += this.OnServerPropertyChanged;
        }

        /// <summary>
        /// Declared async void so it can serve as an event handler. The change is applied later on
        /// the thread pool, not inside the bag's raise of the event.
        /// </summary>
        private async void OnServerPropertyChanged(object sender,
                                                   PropertyObjectChangedEventArgs ea)
        {
            await this.HandleServerPropertyChangedAsync(sender, ea).ConfigureAwait(true);
        }

        private async Task HandleServerPropertyChangedAsync(object sender,
                                                            PropertyObjectChangedEventArgs ea)
        {
            // The update runs on the thread pool, so the PropertyChanged events it triggers are
            // raised on a pool thread, not the caller's thread. Each update follows the one
            // before, so server changes are applied in the order the bag raised them.
            await (this.serverUpdates = this.serverUpdates.ContinueWith(_ =>
                                        {
                                            lock (this.receivingPropertyChangedUpdateLockObject)
                                            {
                                                // Set inside the lock, and the PropertyChanged
                                                // raised by the setters runs on this same thread.
                                                // Monitor locks are re-entrant, so
                                                // OnClientPropertyChanged enters the lock, sees the
                                                // flag and skips the write-back.
                                                this.receivingPropertyChangedUpdate = true;
                                                try
                                                {
                                                    this.HandleServerPropertyChanged(sender, ea);
                                                }
                                                finally
                                                {
                                                    // Reset in finally, so a throwing cast or setter
                                                    // does not leave write-backs switched off.
                                                    this.receivingPropertyChangedUpdate = false;
                                                }
                                            }
                                        },
                                        CancellationToken.None,
                                        TaskContinuationOptions.None,
                                        TaskScheduler.Default)).ConfigureAwait(true);
        }

        private void HandleServerPropertyChanged(object sender,
                                                 PropertyObjectChangedEventArgs ea)
        {
            // Only paths that parse as a BeamControlPropertyId, such as "ScanVoltageLimits", are
            // handled; the rest are dropped.
            if (Enum.TryParse(ea.FullPath,
                              out BeamControlPropertyId property))
            {
                this.HandleServerPropertyChanged(property,
                                                 ea);
            }
        }

        private void HandleServerPropertyChanged(BeamControlPropertyId property,
                                                 PropertyObjectChangedEventArgs ea)
        {
            switch (property)
            {
                // ExternalControl has no local copy because its getter reads the bag. Raising
                // PropertyChanged just makes listeners read the new value.
                case BeamControlPropertyId.ExternalControl:
                    this.RaisePropertyChanged(nameof(this.ExternalControl));
                    break;
                case BeamControlPropertyId.MainsSyncMode:
                    // Stored through the field: the property's setter writes to the bag itself.
                    if ((MainsSyncMode)ea.State != this.mainsSyncMode)
                    {
                        this.mainsSyncMode = (MainsSyncMode)ea.State;
                        this.RaisePropertyChanged(nameof(this.MainsSyncMode));
                    }

                    break;
                case BeamControlPropertyId.MappingPixelSyncOutEnable:
                    // Goes through the setter, so a changed value raises PropertyChanged. The flag
                    // set by the caller keeps that from being written back.
                    this.MappingPixelSyncOutEnable
                        = (bool)ea.State;
                    break;
                case BeamControlPropertyId.ScanAreaVoltages:
                    // The state is cast directly, so the bag must hold a ScanAreaVoltages here.
                    // For example, a new server value is stored,
                    // PropertyChanged("ScanAreaVoltages") is raised, and the client handler then
                    // skips SetValue because the flag is true.
                    this.ScanAreaVoltages = (Mustang.Acquisition.CommonData.Saturn.BeamControl.ScanAreaVoltages)ea.State;
                    break;
                case BeamControlPropertyId.ScanVoltageLimits:
                    this.ScanVoltageLimits = (Mustang.Acquisition.CommonData.Saturn.BeamControl.ScanVoltageLimits)ea.State;
                    break;
            }
        }

        private void OnClientPropertyChanged(object sender,
                                             PropertyChangedEventArgs ea)
        {
            if (Enum.TryParse(ea.PropertyName,
                              out BeamControlPropertyId property))
            {
                this.OnClientPropertyChanged(property);
            }
        }

        private void OnClientPropertyChanged(BeamControlPropertyId property)
        {
            lock (this.receivingPropertyChangedUpdateLockObject)
            {
                // For example, a local edit of ScanAreaVoltages raises PropertyChanged with the
                // flag false, so SetValue sends the value to the bag. The same change arriving
                // from the server is skipped here.
                if (!this.receivingPropertyChangedUpdate)
                {
                    // MainsSyncMode also parses but has no case here, because its setter already
                    // writes to the bag.
                    switch (property)
                    {
                        case BeamControlPropertyId.MappingPixelSyncOutEnable:
                            // SetValue runs while the lock is held, so a server update waits until
                            // this write has been issued.
                            this.controlClient.PropertyBag.SetValue(property,
                                                                    this.MappingPixelSyncOutEnable);
                            break;
                        case BeamControlPropertyId.ScanAreaVoltages:
                            this.controlClient.PropertyBag.SetValue(property,
                                                                    this.ScanAreaVoltages);
                            break;
                        case BeamControlPropertyId.ScanVoltageLimits:
                            this.controlClient.PropertyBag.SetValue(property,
                                                                    this.ScanVoltageLimits);
                            break;
                    }
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Not cached: each get asks the bag and each set writes straight to it. The setter does no
        /// change check and raises no PropertyChanged itself.
        /// </summary>
        public bool ExternalControl
        {
            get
            {
                return this.controlClient.PropertyBag
                           .GetValue<BeamControlPropertyId, bool>(BeamControlPropertyId.ExternalControl);
            }
            set
            {
                this.controlClient.PropertyBag.SetValue(BeamControlPropertyId.ExternalControl,
                                                        value);
            }
        }

        /// <summary>
        /// Read-only and uncached. No server change case raises PropertyChanged for it, so
        /// listeners have to read it again themselves.
        /// </summary>
        public bool ExternalMainsSyncSignalDetected
        {
            get
            {
                return this.controlClient.PropertyBag.GetValue<BeamControlPropertyId, bool>(BeamControlPropertyId
                                                                                                .ExternalMainsSyncSignalDetected);
            }
        }

        public bool HasMappingPixelSyncOut => this.hasMappingPixelSyncOut;

        public MainsSyncMode MainsSyncMode
        {
            get { return this.mainsSyncMode; }
            set
            {
                // Compares with the getter, which returns the field. A changed value is stored,
                // written to the bag and then announced.
                if (value != this.MainsSyncMode)
                {
                    this.mainsSyncMode = value;
                    this.controlClient.PropertyBag.SetValue(BeamControlPropertyId.MainsSyncMode,
                                                            value);
                    this.RaisePropertyChanged(nameof(this.MainsSyncMode));
                }
            }
        }

        public bool MappingPixelSyncOutEnable
        {
            get { return this.mappingPixelSyncOutEnable; }
            set
            {
                // The support check comes before the equality check, so even setting the current
                // value throws when the bag lacked the property.
                if (!this.HasMappingPixelSyncOut)
                {
                    throw new NotSupportedException(
                        "Mapping pixel sync output is not supported without the necessary hardware");
                }

                if (value != this.mappingPixelSyncOutEnable)
                {
                    // Only stores and notifies; OnClientPropertyChanged does the bag write.
                    this.mappingPixelSyncOutEnable = value;
                    this.RaisePropertyChanged(nameof(this.MappingPixelSyncOutEnable));
                }
            }
        }

        public ScanAreaVoltages ScanAreaVoltages
        {
            get { return this.scanAreaVoltages; }
            set
            {
                if (value != this.scanAreaVoltages)
                {
                    this.scanAreaVoltages = value;
                    this.RaisePropertyChanged(
                        nameof(this.ScanAreaVoltages));
                }
            }
        }

        public ScanVoltageLimits ScanVoltageLimits
        {
            get { return this.scanVoltageLimits; }
            set
            {
                if (value != this.scanVoltageLimits)
                {
                    this.scanVoltageLimits = value;
                    this.RaisePropertyChanged(
                        nameof(this.ScanVoltageLimits));
                }
            }
        }

        public TargetComponentInfo TargetComponentInfo { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Detaches the server handler first, then the own one. Updates already queued on the chain
        /// still run after Dispose. After the first call the flag makes further calls do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    this.controlClient.PropertyBag.PropertyChanged -= this.OnServerPropertyChanged;
                    this.PropertyChanged -= this.OnClientPropertyChanged;
                }

                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
