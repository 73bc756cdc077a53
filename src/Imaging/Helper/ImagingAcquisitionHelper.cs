/*
 * Adapts an ImagingControlClient to ImagingAcquisitionHelperBase. Start, stop, pause and resume
 * are forwarded to the client, and the acquisition state and the substitute flag are read from the
 * client's property bag on each access. The constructor hooks the client's DataAcquired event to
 * OnImagingDataAcquired. It also hooks the bag's PropertyChanged event to a handler that keeps a
 * cached HardwareSimulatedData value current and raises change notifications. Dispose removes both
 * handlers and drops the client reference, so a second call does nothing.
 */
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using System;
using System.Diagnostics.CodeAnalysis;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.Helper
{
    public sealed class ImagingAcquisitionHelper : ImagingAcquisitionHelperBase
    {
        private static readonly ILog LocalLog = LogManager.GetLogger(typeof(ImagingAcquisitionHelper));

        /// <summary>
        /// Set once in the constructor and cleared by Dispose; every forwarding member goes through
        /// it.
        /// </summary>
        private ImagingControlClient imagingControlClient;

        /// <summary>
        /// Null until the value is first read or first pushed by the server; after that it holds
        /// the last known HardwareSimulatedData.
        /// </summary>
        private bool? simulatedData;

        public ImagingAcquisitionHelper(ImagingControlClient imagingControlClient) : base()
        {
            // Rejected before any subscription is made, so a failed construction leaves no handler
            // attached to the client.
            if (imagingControlClient == null)
            {
                throw new ArgumentNullException("imagingControlClient");
            }
            this.imagingControlClient = imagingControlClient;
            this.imagingControlClient.DataAcquired += OnImagingDataAcquired;

            // Server-side property changes reach this class only through this subscription, which
            // is what keeps the HardwareSimulatedData cache current.
            this.imagingControlClient.PropertyBag.PropertyChanged += ServerPropertyBag_PropertyChanged;
        }

        private void ServerPropertyBag_PropertyChanged(object sender, PropertyObjectChangedEventArgs e)
        {
            // FullPath is parsed as an AcquisitionPropertyId name, and every other path or
            // property is ignored. State must hold a boxed bool here, or the cast throws
            // InvalidCastException.
            if (Enum.TryParse<AcquisitionPropertyId>(e.FullPath, out var property)
                && property == AcquisitionPropertyId.HardwareSimulatedData)
            {
                // Goes through the private setter so subscribers are told only when the value
                // actually changes.
                this.HardwareSimulatedData = (bool)e.State;
            }
        }
        #region Imaging Acquisition

        public override AcquisitionStates AcquisitionState
        {
            get 
            {
                // Not cached: each read queries the property bag and returns whatever it currently
                // holds.
                return this.imagingControlClient.PropertyBag.GetValue<AcquisitionPropertyId, AcquisitionStates>(AcquisitionPropertyId.State);
            }
        }

        protected override log4net.ILog Log
        {
            get { return LocalLog; }
        }

        /// <summary>
        /// Read from the property bag on first access only, then kept up to date by
        /// ServerPropertyBag_PropertyChanged rather than by reading the bag again.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "NORVOLOR.EnterpriseLibrary.Validation.Validator.ValidateAndThrow(System.Object,System.String)", Justification = "[AP]Refactored to use new SpecifyValidation parent class.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "[AP]Refactored to use new SpecifyValidation parent class.")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.Helper.ImagingAcquisitionRegionHelper.WriteToErrorLog(System.String)", Justification = "This is error message")]
        public bool HardwareSimulatedData
        {
            get
            {
                if (!this.simulatedData.HasValue)
                {
                    // The null-conditional makes the right side a bool?, matching the field's
                    // type.
                    this.simulatedData = this.imagingControlClient?.PropertyBag.GetValue<AcquisitionPropertyId, bool>(AcquisitionPropertyId.HardwareSimulatedData);
                }
                return this.simulatedData.Value;
            }

            private set
            {
                // Raises only for the first known value or a real change. With the cache at false,
                // a pushed false does nothing, while a pushed true stores true and notifies once.
                if (!this.simulatedData.HasValue || 
                    this.simulatedData.Value != value)
                {
                    this.simulatedData = value;
                    this.RaisePropertyChanged(nameof(this.HardwareSimulatedData));
                }
            }
        }

        /// <summary>
        /// Reads and writes go straight to the property bag with no local cache, and this class
        /// raises no change notification for it.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "NORVOLOR.EnterpriseLibrary.Validation.Validator.ValidateAndThrow(System.Object,System.String)", Justification = "[AP]Refactored to use new SpecifyValidation parent class.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "[AP]Refactored to use new SpecifyValidation parent class.")]
        public bool SubstituteHardwareSimulatedData
        {
            get
            {
                return this.imagingControlClient.PropertyBag.GetValue<AcquisitionPropertyId, bool>(AcquisitionPropertyId.SubstituteHardwareSimulatedData);

            }

            set
            {
                this.imagingControlClient.PropertyBag.SetValue(AcquisitionPropertyId.SubstituteHardwareSimulatedData, value);
            }
        }

        /// <summary>
        /// Causes Imaging Client to send a start acquisition command to the server.
        /// </summary>
        /// <exception cref="System.ServiceModel.FaultException">Thrown when proxy is disconnected.</exception>
        /// <exception cref="Exception">Thrown when exception occurs during serialization</exception>
        public override void StartAcquisition()
        {
            this.imagingControlClient.StartAcquisition();
        }

        /// <summary>
        /// Causes Imaging Client to send a stop acquisition command to the server.
        /// </summary>
        /// <exception cref="System.ServiceModel.FaultException">Thrown when proxy is disconnected.</exception>
        /// <exception cref="Exception">Thrown when exception occurs during serialization</exception>
        public override void StopAcquisition()
        {
            this.imagingControlClient.StopAcquisition();
        }

        public override bool TryPauseAcquisition()
        {
            // Returns the client's result unchanged.
            return this.imagingControlClient.TryPauseAcquisition();
        }

        public override bool TryResumeAcquisition()
        {
            return this.imagingControlClient.TryResumeAcquisition();
        }

        #endregion Imaging Acquisition

        #region IDisposable

        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "This class is sealed so the protected Constructor warning is false")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "This is closing down which catch all exceptions so client closes cleanly")]
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "imagingControlClient", 
            Justification = "This is a reference so only the original client instances can be closed")]
        protected override void Dispose(bool disposing)
        {
            // Only a disposing call with a live client does any work; because the reference is
            // cleared at the end, repeated Dispose calls do nothing.
            if (disposing && this.imagingControlClient != null)
            {
                // Handlers are removed before the reference is dropped so the client stops calling
                // into this object; the client itself is not disposed here.
                this.imagingControlClient.DataAcquired -= this.OnImagingDataAcquired;
                if (this.imagingControlClient.PropertyBag != null)
                {
                    this.imagingControlClient.PropertyBag.PropertyChanged -= ServerPropertyBag_PropertyChanged;
                }

                this.imagingControlClient = null;
            }
        }
        #endregion IDisposable
    }
}
