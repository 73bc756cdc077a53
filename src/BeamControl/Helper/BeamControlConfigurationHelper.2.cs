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

    /// <summary>
    /// Two-way sync of beam controller settings. Local edits go to the bag, and server changes are
    /// applied without being sent back.
    /// </summary>
    public sealed class BeamControlConfigurationHelper : NotificationBase, IBeamControlConfigurationHelper
    {
        #region Fields

        private readonly BeamControlControlClient controlClient;
        private readonly object receivingPropertyChangedUpdateLockObject = new object();
        private bool disposedValue;
        private bool hasMappingPixelSyncOut;
        private MainsSyncMode mainsSyncMode;
        private bool mappingPixelSyncOutEnable;

        /// <summary>
        /// Marks that a server change is being applied. It is guarded by
        /// receivingPropertyChangedUpdateLockObject.
        /// </summary>
        private bool receivingPropertyChangedUpdate;

        private ScanAreaVoltages scanAreaVoltages;

        private ScanVoltageLimits scanVoltageLimits;

        #endregion

        #region Constructors

        public BeamControlConfigurationHelper(BeamControlControlClient beamControlClient)
        {
            this.controlClient = beamControlClient;
            // Whether the hardware exists is fixed at construction from the bag's contents.
            this.hasMappingPixelSyncOut =
                this.controlClient.PropertyBag.Contains(
                    PropertyPath.Create(BeamControlPropertyId.MappingPixelSyncOutEnable));
            this.mainsSyncMode = this.controlClient.PropertyBag
                                     .GetValue<BeamControlPropertyId, MainsSyncMode>(BeamControlPropertyId
                                                                                         .MainsSyncMode);
            // When the hardware is absent, the value is fixed at false.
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

            this.TargetComponentInfo = this.controlClient.PropertyBag
                                           .GetValue<BeamControlPropertyId, TargetComponentInfo>(BeamControlPropertyId
                                                                                                     .TargetComponentInfo);

            // Local property names that match a BeamControlPropertyId member are pushed to the
            // server.
            this.PropertyChanged += this.OnClientPropertyChanged;
            this.controlClient.PropertyBag.PropertyChanged += this.OnServerPropertyChanged;
        }

        /// <summary>
        /// async void because it is an event handler. Exceptions here do not reach the event
        /// raiser.
        /// </summary>
        private async void OnServerPropertyChanged(object sender,
                                                   PropertyObjectChangedEventArgs ea)
        {
            await this.HandleServerPropertyChangedAsync(sender, ea).ConfigureAwait(true);
        }

        private async Task HandleServerPropertyChangedAsync(object sender,
                                                            PropertyObjectChangedEventArgs ea)
        {
            // The work runs on the thread pool, so the PropertyChanged events raised from it
            // arrive on a pool thread.
            await Task.Factory.StartNew(() =>
                                        {
                                            lock (this.receivingPropertyChangedUpdateLockObject)
                                            {
                                                // The lock is re-entrant on the same thread. So the
                                                // nested client handler sees this flag and does not
                                                // send the value back to the server.
                                                this.receivingPropertyChangedUpdate = true;
                                                this.HandleServerPropertyChanged(sender, ea);
                                                this.receivingPropertyChangedUpdate = false;
                                            }
                                        },
                                        CancellationToken.None,
                                        TaskCreationOptions.None,
                                        TaskScheduler.Default).ConfigureAwait(true);
        }

        private void HandleServerPropertyChanged(object sender,
                                                 PropertyObjectChangedEventArgs ea)
        {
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
                case BeamControlPropertyId.ExternalControl:
                    // ExternalControl has no cached field. A notification is enough, because the
                    // getter reads the bag.
                    this.RaisePropertyChanged(nameof(this.ExternalControl));
                    break;
                case BeamControlPropertyId.MappingPixelSyncOutEnable:
                    // ea.State must hold the exact type for these casts, or an
                    // InvalidCastException is thrown on the pool thread.
                    this.MappingPixelSyncOutEnable
                        = (bool)ea.State;
                    break;
                case BeamControlPropertyId.ScanAreaVoltages:
                    this.ScanAreaVoltages = (ScanAreaVoltages)ea.State;
                    break;
                case BeamControlPropertyId.ScanVoltageLimits:
                    this.ScanVoltageLimits = (ScanVoltageLimits)ea.State;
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
            // This uses the same lock as server updates, so a local push and a server update never
            // overlap.
            lock (this.receivingPropertyChangedUpdateLockObject)
            {
                if (!this.receivingPropertyChangedUpdate)
                {
                    // MainsSyncMode and ExternalControl write to the bag in their own setters, so
                    // they have no case here.
                    switch (property)
                    {
                        case BeamControlPropertyId.MappingPixelSyncOutEnable:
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
        /// There is no local copy. Every read and write goes to the bag.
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
                // This setter writes to the bag directly, then notifies.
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
                // The check runs before comparing values, so any set throws when the hardware is
                // missing.
                if (!this.HasMappingPixelSyncOut)
                {
                    throw new NotSupportedException(
                        "Mapping pixel sync output is not supported without the necessary hardware");
                }

                if (value != this.mappingPixelSyncOutEnable)
                {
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

        /// <summary>
        /// Taken from the bag once at construction.
        /// </summary>
        public TargetComponentInfo TargetComponentInfo { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Stops the traffic in both directions. The client is left open.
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
