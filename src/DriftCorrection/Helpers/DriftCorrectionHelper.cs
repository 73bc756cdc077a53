namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DriftCorrection.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows;

    using log4net;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.DriftCorrection;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
    using NORVOLOR.Mustang.Acquisition.Interfaces.Management.SystemManager;
    using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl;
    using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;
    using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging;
    using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.DataSerializer;
    using NORVOLOR.Mustang.Common;

    public sealed class DriftCorrectionHelper : NotificationBase, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly object receivingPropertyChangedUpdateLockObject = new object();

        private object syncObject = new object();

        private ServiceInformation activeScanDeviceServiceInformation;

        private BeamControlControlClient beamControlControlClient;

        private SaturnDriftCorrectionControlClient driftCorrectionControlClient;

        private string imagingDevice;

        private IDriftImageSetup driftImageSetupHelper;

        private bool propertyChangedFromServer;

        private ServiceInformation currentImageDevice;

        private Task serverUpdates = Task.CompletedTask;

        public DriftCorrectionHelper(SaturnDriftCorrectionControlClient driftCorrectionControlClient)
        {
            // This setter attaches all of the client's event handlers. It must run before the
            // property reads below, because GetProperty goes through this client.
            this.DriftCorrectionControlClient = driftCorrectionControlClient ?? throw new ArgumentNullException(nameof(driftCorrectionControlClient));
            this.imagingDevice = this.GetProperty<string>(DriftCorrectionPropertyId.ImageDevice);
            string newImagingDevice = this.imagingDevice;
            if (!string.IsNullOrEmpty(newImagingDevice))
            {
                // The helper is built only when the server already reports an imaging device.
                // Otherwise it stays null until ImagingDevice is set.
                this.CreateDriftImageSetupHelper(newImagingDevice, this.ImagingDevices);
            }

            // Assigning through the property also creates the beam control client, as long as the
            // device belongs to the Saturn category.
            this.ActiveScanDeviceServiceInformation = this.GetProperty<ServiceInformation>(DriftCorrectionPropertyId.ActiveScanDeviceServiceInformation);
        }

        /// <summary>
        /// Builds or replaces the image setup helper for the named imaging device. Setting
        /// ImageSetupHelper disposes the previous helper. The lock keeps currentImageDevice and the
        /// helper in step.
        /// </summary>
        private void CreateDriftImageSetupHelper(string newImagingDevice, IEnumerable<ServiceInformation> imagingDevices)
        {
            lock (this.syncObject)
            {
                if (string.IsNullOrEmpty(newImagingDevice))
                {
                    this.currentImageDevice = null;
                    this.ImageSetupHelper = null;
                    return;
                }

                // Device ids are matched without regard to case, and the first match wins. If
                // there is no match, the helper and the current device are both cleared.
                ServiceInformation newServiceInformation = imagingDevices.FirstOrDefault(si => si.DeviceId.Equals(newImagingDevice, StringComparison.OrdinalIgnoreCase));
                if (newServiceInformation == null)
                {
                    this.currentImageDevice = null;
                    this.ImageSetupHelper = null;
                    return;
                }

                // If the selected id is the same device as before, ignoring case, the existing
                // helper is kept and no new connection is opened.
                if (this.currentImageDevice != null && newServiceInformation != null && this.currentImageDevice.DeviceId.Equals(newServiceInformation.DeviceId, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                // The helper type is chosen from the device id prefix. "imaging_" gets an electron
                // image helper. "fsd_" gets an FSD helper, but only when the id does not contain
                // "_simulator". Any other id leaves no helper.
                if (newServiceInformation.DeviceId.StartsWith("imaging_", StringComparison.OrdinalIgnoreCase))
                {
                    this.currentImageDevice = newServiceInformation;
                    this.ImageSetupHelper = new ElectronImageDriftHelper(newServiceInformation.Uri);
                }
                else if (newServiceInformation.DeviceId.StartsWith("fsd_", StringComparison.OrdinalIgnoreCase) && !newServiceInformation.DeviceId.Contains("_simulator"))
                {
                    this.currentImageDevice = newServiceInformation;
                    this.ImageSetupHelper = new FsdDriftHelper(newServiceInformation.Uri);
                }
                else
                {
                    this.currentImageDevice = null;
                    this.ImageSetupHelper = null;
                }
            }
        }

        public ServiceInformation ActiveScanDeviceServiceInformation
        {
            get
            {
                return this.activeScanDeviceServiceInformation;
            }

            private set
            {
                // The check is by reference inequality, unless ServiceInformation overloads the !=
                // operator. Assigning the same instance again does nothing, so no new client is
                // created and no event is raised.
                if (this.activeScanDeviceServiceInformation != value)
                {
                    this.activeScanDeviceServiceInformation = value;
                    // A beam control client is only created for Saturn-category scan devices. For
                    // any other device, or for null, the old client is disposed and the value is
                    // left null. The offset methods below depend on that client.
                    if (this.activeScanDeviceServiceInformation != null && this.activeScanDeviceServiceInformation.ServiceCategoryExt == ServiceCategory.Saturn)
                    {
                        this.BeamControlControlClient = new BeamControlControlClient(this.activeScanDeviceServiceInformation.Uri);
                    }
                    else
                    {
                        this.BeamControlControlClient = null;
                    }

                    this.ActiveScanDeviceChanged?.Invoke(this, new DriftCorrectionDeviceChangedEventArgs(this.activeScanDeviceServiceInformation));
                }
            }
        }

        public event EventHandler<DriftCorrectionDeviceChangedEventArgs> ActiveScanDeviceChanged;

        /// <summary>
        /// Raised when image data is available.
        /// </summary>
        public event EventHandler<InputImageDataEventArgs> DataAcquired;

        /// <summary>
        ///  An event that is raised when the system detects a disconnect.
        /// </summary>
        public event EventHandler Disconnected;

        /// <summary>
        /// An event that is raised when the image acquisition finished.
        /// </summary>
        public event EventHandler<SaturnAcquisitionResultEventArgs> ImageAcquisitionFinished;

        /// <summary>
        /// An event that is raised when the acquisition's frame is complete.
        /// </summary>
        public event EventHandler<SaturnAcquisitionFrameEventArgs> ImageAcquisitionFrameComplete;

        /// <summary>
        /// An event that is raised when the acquisition's frame is starting.
        /// </summary>
        public event EventHandler<SaturnAcquisitionFrameEventArgs> ImageAcquisitionFrameStarting;

        /// <summary>
        /// An event that is raised when the acquisition is starting.
        /// </summary>
        public event EventHandler<SaturnAcquisitionEventArgs> ImageAcquisitionStarting;

        /// <summary>
        /// An event that is raised when the offset changes.
        /// </summary>
        public event EventHandler<OffsetChangedEventArgs> OffsetChanged;

        /// <summary>
        /// An event that is raised when the scan is finished.
        /// </summary>
        public event EventHandler<ScanResultEventArgs> ScanFinished;

        /// <summary>
        /// An event that is raised when the server indicates acquisition has paused.
        /// </summary>
        public event EventHandler ScanPaused;

        /// <summary>
        /// An event that is raised when the server indicates scan has been resumed.
        /// </summary>
        public event EventHandler ScanResumed;

        /// <summary>
        /// An event that is raised when the server indicates scan has started.
        /// </summary>
        public event EventHandler ScanStarted;

        /// <summary>
        /// Applies the beam offsets on the beam control device.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <param name="velocity">The velocity.</param>
        /// <param name="resolution">The resolution.</param>
        public void ApplyOffsets(Point offset, Vector velocity, Point resolution)
        {
            if (this.BeamControlControlClient == null)
            {
                throw new InvalidOperationException("Cannot apply offsets, beam control not being performed by Saturn device.");
            }

            // The offset, velocity and resolution are sent together as one settings object,
            // written in a single property-bag call.
            var beamOffsetSettings = new BeamOffsetSettings { Offset = offset, Velocity = velocity, Resolution = resolution };
            this.BeamControlControlClient.PropertyBag.SetValue(BeamControlPropertyId.BeamOffsetSettings, beamOffsetSettings);
        }

        /// <summary>
        /// Gets the current beam offset settings.
        /// </summary>
        /// <returns>The current beam offset settings.</returns>
        public BeamOffsetSettings CurrentBeamOffsetSettings()
        {
            // Unlike ApplyOffsets, this does not check for null. With no Saturn scan device it
            // throws NullReferenceException.
            return this.BeamControlControlClient.PropertyBag.GetValue<BeamControlPropertyId, BeamOffsetSettings>(BeamControlPropertyId.BeamOffsetSettings);
        }

        /// <summary>
        /// Gets the current drift correction offsets.
        /// </summary>
        /// <returns>The current drift correction offsets.</returns>
        public DriftCorrectionOffset CurrentOffsets()
        {
            // Like CurrentBeamOffsetSettings, this needs a Saturn scan device to be active, or it
            // throws NullReferenceException.
            return this.BeamControlControlClient.PropertyBag.GetValue<BeamControlPropertyId, DriftCorrectionOffset>(BeamControlPropertyId.DriftCorrectionOffset);
        }

        /// <summary>
        /// Gets or sets the beam control device client.
        /// </summary>
        private BeamControlControlClient BeamControlControlClient
        {
            get
            {
                return this.beamControlControlClient;
            }

            set
            {
                // The handler is detached before the old client is disposed. A disposed client
                // therefore never calls back into this object.
                if (this.beamControlControlClient != null)
                {
                    this.beamControlControlClient.PropertyBag.PropertyChanged -= this.OnServerPropertyChanged;
                    this.beamControlControlClient.Dispose();
                }

                this.beamControlControlClient = value;
                if (this.beamControlControlClient != null)
                {
                    this.beamControlControlClient.PropertyBag.PropertyChanged += this.OnServerPropertyChanged;
                }
            }
        }

        public TargetComponentInfo BeamControlTargetComponentInfo
        {
            get
            {
                if (this.beamControlControlClient == null)
                {
                    throw new InvalidOperationException("No saturn scan device selected");
                }

                return this.beamControlControlClient.PropertyBag.GetValue<BeamControlPropertyId, TargetComponentInfo>(BeamControlPropertyId.ConnectedTargetComponentInfo);
            }
        }

        /// <summary>
        /// An event hander to propagate events from hardware.
        /// </summary>
        /// <param name="sender">Event Sender</param>
        /// <param name="ea">Event parameter that point to configuration changed with PropertyPath and State</param>
        private async void OnServerPropertyChanged(object sender, PropertyObjectChangedEventArgs ea)
        {
            await this.HandleServerPropertyChangedAsync(sender, ea).ConfigureAwait(true);
        }

        /// <summary>
        /// An async method to propagate events from hardware.
        /// </summary>
        /// <param name="sender">Event Sender</param>
        /// <param name="ea">Event parameter that point to configuration changed with PropertyPath and State.</param>
        private async Task HandleServerPropertyChangedAsync(object sender, PropertyObjectChangedEventArgs ea)
        {
            // Each change is handled after the one before, in the order the bag raised them.
            await (this.serverUpdates = this.serverUpdates.ContinueWith(
                _ =>
                    {
                        lock (this.receivingPropertyChangedUpdateLockObject)
                        {
                            this.HandleServerPropertyChanged(sender, ea);
                        }
                    }, TaskScheduler.Default)).ConfigureAwait(true);
        }

        /// <summary>
        /// Handles the server property changed event.
        /// </summary>
        /// <param name="sender">Event Sender</param>
        /// <param name="ea">Event parameter that point to configuration changed with PropertyPath and State</param>
        private void HandleServerPropertyChanged(object sender, PropertyObjectChangedEventArgs ea)
        {
            // FullPath is parsed as a BeamControlPropertyId name. Paths that do not match a member
            // are ignored without a log entry.
            if (Enum.TryParse(ea.FullPath, out BeamControlPropertyId beamControlPropertyId))
            {
                this.HandleServerPropertyChanged(beamControlPropertyId, ea);
            }
        }

        /// <summary>
        /// Handles the server property changed event.
        /// </summary>
        /// <param name="property">The property that changed.</param>
        /// <param name="ea">Event parameter that point to configuration changed with PropertyPath and State</param>
        private void HandleServerPropertyChanged(BeamControlPropertyId property, PropertyObjectChangedEventArgs ea)
        {
            switch (property)
            {
                // Only BeamOffsetState is forwarded. Any other beam control property that changes
                // is dropped.
                case BeamControlPropertyId.BeamOffsetState:
                    var offsetState = ea.State as BeamOffsetState;
                    if (offsetState == null)
                    {
                        Log.ErrorFormat("Received BeamOffsetState didn't contain a valid value {0}", ea);
                        break;
                    }

                    // The third value is always passed as 0. The reason is cast to int so it fits
                    // the event arguments' integer field.
                    this.OffsetChanged?.Invoke(this, new OffsetChangedEventArgs(offsetState.Offset.X, offsetState.Offset.Y, 0, offsetState.PixelIndex, (int)offsetState.Reason));
                    break;
            }
        }

        /// <summary>
        /// Disposes of the object.
        /// </summary>
        /// <param name="disposing">
        /// <c>True</c> if dispose is being called, <c>false</c> if
        /// this is being called by the finalize operator
        /// </param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposal goes through the setters. These detach all event handlers and dispose
                // the beam control client and the image helper. The drift correction client itself
                // is detached but not disposed here.
                this.BeamControlControlClient = null;
                this.DriftCorrectionControlClient = null;
                this.ImageSetupHelper = null;
            }
        }

        private SaturnDriftCorrectionControlClient DriftCorrectionControlClient
        {
            get
            {
                return this.driftCorrectionControlClient;
            }

            set
            {
                // Every handler attached below is removed here. Keep the two lists identical, or a
                // replaced client will keep calling into this object.
                if (this.DriftCorrectionControlClient != null)
                {
                    this.DriftCorrectionControlClient.Closed -= this.OnDriftCorrectionControlClientClosed;
                    this.DriftCorrectionControlClient.Disconnected -= this.OnDriftCorrectionControlClientDisconnected;
                    this.DriftCorrectionControlClient.DriftDataAcquired -= this.OnDriftCorrectionControlClientDataAcquired;
                    this.DriftCorrectionControlClient.Faulted -= this.OnDriftCorrectionControlClientFaulted;
                    this.DriftCorrectionControlClient.OffsetChanged -= this.OnDriftCorrectionControlClientOffsetChanged;
                    this.DriftCorrectionControlClient.PropertyBag.PropertyChanged -= this.OnDriftCorrectionPropertyBagPropertyChanged;
                    this.DriftCorrectionControlClient.ScanFinished -= this.OnDriftCorrectionControlClientScanFinished;
                    this.DriftCorrectionControlClient.ScanPaused -= this.OnDriftCorrectionScanPaused;
                    this.DriftCorrectionControlClient.ScanResumed -= this.OnDriftCorrectionScanResumed;
                    this.DriftCorrectionControlClient.ScanStarted -= this.OnDriftCorrectionControlScanStarted;
                }

                this.driftCorrectionControlClient = value;
                if (this.DriftCorrectionControlClient != null)
                {
                    this.DriftCorrectionControlClient.Closed += this.OnDriftCorrectionControlClientClosed;
                    this.DriftCorrectionControlClient.Disconnected += this.OnDriftCorrectionControlClientDisconnected;
                    this.DriftCorrectionControlClient.DriftDataAcquired += this.OnDriftCorrectionControlClientDataAcquired;
                    this.DriftCorrectionControlClient.Faulted += this.OnDriftCorrectionControlClientFaulted;
                    this.DriftCorrectionControlClient.OffsetChanged += this.OnDriftCorrectionControlClientOffsetChanged;
                    this.DriftCorrectionControlClient.PropertyBag.PropertyChanged += this.OnDriftCorrectionPropertyBagPropertyChanged;
                    this.DriftCorrectionControlClient.ScanFinished += this.OnDriftCorrectionControlClientScanFinished;
                    this.DriftCorrectionControlClient.ScanPaused += this.OnDriftCorrectionScanPaused;
                    this.DriftCorrectionControlClient.ScanResumed += this.OnDriftCorrectionScanResumed;
                    this.DriftCorrectionControlClient.ScanStarted += this.OnDriftCorrectionControlScanStarted;
                }
            }
        }

        public IDriftImageSetup ImageSetupHelper
        {
            get
            {
                return this.driftImageSetupHelper;
            }

            private set
            {
                // Assigning the same instance is a no-op. This avoids disposing a helper that is
                // still in use.
                if (ReferenceEquals(this.driftImageSetupHelper, value))
                {
                    return;
                }

                // The previous helper is disposed before the new one is stored. Callers must not
                // keep using an old reference after the device changes.
                this.driftImageSetupHelper?.Dispose();

                this.driftImageSetupHelper = value;
                this.RaisePropertyChanged(nameof(this.ImageSetupHelper));
            }
        }

        private T GetProperty<T>(DriftCorrectionPropertyId propertyId)
        {
            // GetValue converts the stored value to T; if it has a different
            // runtime type, this throws InvalidCastException.
            return this.DriftCorrectionControlClient.PropertyBag.GetValue<DriftCorrectionPropertyId, T>(propertyId);
        }

        private void HandleLocalServerDriftCorrectionPropertyId(DriftCorrectionPropertyId driftCorrectionPropertyId, PropertyObjectChangedEventArgs ea)
        {
            // The ImagingDevice setter also takes syncObject. The call in the ImageDevice case
            // below re-enters the lock on the same thread, which is allowed for Monitor locks. The
            // flag is therefore still set when the setter checks it.
            lock (this.syncObject)
            {
                // This flag marks the update as coming from the server. ImagingDevice reads it and
                // then does not write the same value back to the server, which would otherwise
                // echo the change. The finally block clears the flag even if a setter throws.
                this.propertyChangedFromServer = true;

                try
                {
                    switch (driftCorrectionPropertyId)
                    {
                        case DriftCorrectionPropertyId.ActiveScanDeviceServiceInformation:
                            this.ActiveScanDeviceServiceInformation = (ServiceInformation)ea.State;
                            break;

                        case DriftCorrectionPropertyId.ImageDevice:
                            if (ea.State == null)
                            {
                                this.ImagingDevice = null;
                            }
                            else
                            {
                                this.ImagingDevice = Convert.ToString(ea.State, CultureInfo.InvariantCulture);
                            }

                            break;

                        case DriftCorrectionPropertyId.ImageDevices:
                            // Only a change notification is raised here. ImagingDevices reads the
                            // list from the property bag every time it is accessed, so nothing is
                            // stored locally.
                            this.RaisePropertyChanged(nameof(this.ImagingDevices));
                            break;
                    }
                }
                finally
                {
                    this.propertyChangedFromServer = false;
                }
            }
        }

        public string ImagingDevice
        {
            get
            {
                return this.imagingDevice;
            }

            set
            {
                // The compare, the clear, the assignment and the server write all run under
                // syncObject. A server update then cannot interleave with a local change part way
                // through.
                lock (this.syncObject)
                {
                    // The comparison ignores case, so changing only the letter case of a device
                    // name raises no notification and sends no server update.
                    if (string.Equals(this.imagingDevice, value, StringComparison.OrdinalIgnoreCase))
                    {
                        return;
                    }

                    // With a null or empty value the helper is released straight away.
                    // CreateDriftImageSetupHelper below also clears currentImageDevice for an
                    // empty value.
                    if (string.IsNullOrEmpty(value) && this.ImageSetupHelper != null)
                    {
                        this.ImageSetupHelper = null;
                    }

                    this.imagingDevice = value;

                    if (!this.propertyChangedFromServer)
                    {
                        this.SetProperty(DriftCorrectionPropertyId.ImageDevice, value);
                    }
                }

                // Called outside the lock, but it takes syncObject itself. It reads ImagingDevices
                // afresh, so the helper is built from the device list at the time of the call.
                this.CreateDriftImageSetupHelper(value, this.ImagingDevices);

                this.RaisePropertyChanged(nameof(this.ImagingDevice));
            }
        }

        public IEnumerable<ServiceInformation> ImagingDevices => this.GetProperty<Collection<ServiceInformation>>(DriftCorrectionPropertyId.ImageDevices);

        /// <summary>
        /// Handles the closed event from the hardware.
        /// </summary>
        /// <param name="sender">
        /// Event sender
        /// </param>
        /// <param name="e">
        /// Event parameters
        /// </param>
        private void OnDriftCorrectionControlClientClosed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles the disconnected event from the hardware.
        /// </summary>
        /// <param name="sender">
        /// Event sender
        /// </param>
        /// <param name="e">
        /// Event parameters
        /// </param>
        private void OnDriftCorrectionControlClientDisconnected(object sender, EventArgs e)
        {
            this.Disconnected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles notification that the drift correction control client has received data
        /// </summary>
        /// <param name="sender">
        /// sender of the event, SaturnDriftCorrectionControlClient
        /// </param>
        /// <param name="dataEventArgs">
        /// Event parameters
        /// </param>
        private void OnDriftCorrectionControlClientDataAcquired(object sender, ImagingInputDataEventArgs dataEventArgs)
        {
            var imagingSerializer = ImagingSerializerClientFactory.SerializerInstance();
            foreach (var item in imagingSerializer.DeserializeImagingData(dataEventArgs.Data))
            {
                switch (item.ImagingBufferType)
                {
                    case ImagingBufferType.Unknown:
                        Log.WarnFormat("{0} buffer type received at {1}, buffer.Length:{2}", item.ImagingBufferType, this.GetType().FullName, item.Buffer.Length);
                        break;
                    case ImagingBufferType.ImageData:
                        var inputImageDataEventArgs = imagingSerializer.PackImageData(dataEventArgs.SourceId, item);
                        this.DataAcquired?.Invoke(this, inputImageDataEventArgs);
                        break;
                    case ImagingBufferType.AcquisitionStarting:
                        this.ImageAcquisitionStarting?.Invoke(this, new SaturnAcquisitionEventArgs(dataEventArgs.SourceId));
                        break;
                    case ImagingBufferType.AcquisitionFrameStarting:
                        // The first four bytes of the buffer hold the frame state as an Int32 in
                        // machine byte order. A buffer shorter than four bytes throws.
                        var frameStartingState = BitConverter.ToInt32(item.Buffer, 0);
                        this.ImageAcquisitionFrameStarting?.Invoke(this, new SaturnAcquisitionFrameEventArgs(dataEventArgs.SourceId, frameStartingState));
                        break;
                    case ImagingBufferType.AcquisitionFrameComplete:
                        var frameCompleteState = BitConverter.ToInt32(item.Buffer, 0);
                        this.ImageAcquisitionFrameComplete?.Invoke(this, new SaturnAcquisitionFrameEventArgs(dataEventArgs.SourceId, frameCompleteState));
                        break;
                    case ImagingBufferType.AcquisitionFinished:
                        // The image helper is told about completion before subscribers receive the
                        // finished event.
                        this.ImageSetupHelper?.AcquisitionComplete(dataEventArgs.SourceId);
                        // The Int32 in the buffer is cast straight to AcquisitionResult without
                        // checking that it is a defined member.
                        var acquisitionStatus = (AcquisitionResult)BitConverter.ToInt32(item.Buffer, 0);
                        this.ImageAcquisitionFinished?.Invoke(this, new SaturnAcquisitionResultEventArgs(dataEventArgs.SourceId, acquisitionStatus));
                        break;
                    default:
                        Log.WarnFormat("Not mapped {0} buffer type received at {1}, payload.Length:{2}", item.ImagingBufferType, this.GetType().FullName, item.Buffer.Length);
                        break;
                }
            }
        }

        /// <summary>
        /// Handles the faulted event from the hardware.
        /// </summary>
        /// <param name="sender">
        /// Event sender
        /// </param>
        /// <param name="e">
        /// Event parameters
        /// </param>
        private void OnDriftCorrectionControlClientFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles notification that the drift correction control client has offset changed
        /// </summary>
        /// <param name="sender">
        /// sender of the event, SaturnDriftCorrectionControlClient
        /// </param>
        /// <param name="e">
        /// Event parameters
        /// </param>
        private void OnDriftCorrectionControlClientOffsetChanged(object sender, OffsetChangedEventArgs e)
        {
            this.OffsetChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Handler notification that the drift correction control client has property changed
        /// </summary>
        /// <param name="sender">
        /// sender of the event, the drift correction property bag
        /// </param>
        /// <param name="e">
        /// Event parameters
        /// </param>
        private void OnDriftCorrectionPropertyBagPropertyChanged(object sender, PropertyObjectChangedEventArgs e)
        {
            if (Enum.TryParse(e.FullPath, out DriftCorrectionPropertyId propertyId))
            {
                this.HandleLocalServerDriftCorrectionPropertyId(propertyId, e);
            }
        }

        /// <summary>
        /// Handles the scan finished event from the hardware.
        /// </summary>
        /// <param name="sender">
        /// Event sender
        /// </param>
        /// <param name="e">
        /// Event parameters
        /// </param>
        private void OnDriftCorrectionControlClientScanFinished(object sender, ScanResultEventArgs e)
        {
            this.ScanFinished?.Invoke(this, e);
        }

        /// <summary>
        /// Handles the scan paused event from the hardware.
        /// </summary>
        /// <param name="sender">
        /// Event sender
        /// </param>
        /// <param name="e">
        /// Event parameters
        /// </param>
        private void OnDriftCorrectionScanPaused(object sender, EventArgs e)
        {
            this.ScanPaused?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the scan resume event from the hardware.
        /// </summary>
        /// <param name="sender">
        /// Event sender
        /// </param>
        /// <param name="e">
        /// Event parameters
        /// </param>
        private void OnDriftCorrectionScanResumed(object sender, EventArgs e)
        {
            this.ScanResumed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the scan started event from the hardware.
        /// </summary>
        /// <param name="sender">
        /// Event sender
        /// </param>
        /// <param name="e">
        /// Event parameters
        /// </param>
        private void OnDriftCorrectionControlScanStarted(object sender, EventArgs e)
        {
            this.ScanStarted?.Invoke(this, EventArgs.Empty);
        }

        private void SetProperty<T>(DriftCorrectionPropertyId propertyId, T value)
        {
            this.DriftCorrectionControlClient.PropertyBag.SetValue(propertyId, value);
        }

        /// <summary>
        /// Setup the scan.
        /// </summary>
        /// <param name="scanObjectCollection">
        /// The scan Object Collection.
        /// </param>
        /// <param name="numberOfScanFrames">
        /// The number Of Scan Frames.
        /// </param>
        /// <param name="pixelSize">
        /// The pixel Size.
        /// </param>
        /// <param name="scanAreaVoltages">
        /// The scan Area Voltages.
        /// </param>
        /// <param name="scanVoltageLimits">
        /// The scan voltage limits.
        /// </param>
        public void SetupTrackingScan(IScanObjectCollection scanObjectCollection, int numberOfScanFrames, Size pixelSize, ScanAreaVoltages scanAreaVoltages, ScanVoltageLimits scanVoltageLimits)
        {
            // The voltages are sent before SetupScan. The same client receives both calls in this
            // order.
            this.DriftCorrectionControlClient.SetTrackScanVoltages(scanAreaVoltages, scanVoltageLimits);
            this.DriftCorrectionControlClient.SetupScan(scanObjectCollection, numberOfScanFrames, pixelSize);
        }

        /// <summary>
        /// Starts the drift corrector on server.
        /// </summary>
        public void StartAcquisition()
        {
            // The helper, if one is present, prepares the imaging device before the server starts.
            // With no helper the server starts without that preparation.
            this.driftImageSetupHelper?.SetupPropertiesForDrift();
            this.DriftCorrectionControlClient.StartAcquisition();
        }

        /// <summary>
        /// Stops the drift corrector on server.
        /// </summary>
        public void StopAcquisition()
        {
            this.DriftCorrectionControlClient.StopAcquisition();
        }

        #region IDispose Pattern Implementation

        /// <summary>
        /// Disposes of the object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
