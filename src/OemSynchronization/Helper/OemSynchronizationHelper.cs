/*
 * Wraps an OEM synchronization control client for callers. It relays the client's scan and
 * connection events, caches the synchronization state and announces changes to it, and maps
 * settings onto the client's property bag. The constructor subscribes to the client and its
 * property bag and reads the initial state; Dispose removes those subscriptions and disposes the
 * capability helper but leaves the client itself open. SetupScan checks the scan against the
 * limits of non-raster modes before passing it on.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.Scan;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSynchronization.Helper;
using NORVOLOR.Mustang.Common;
using System;
using System.Linq;
using System.Windows;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSynchronization.Helper
{
    public sealed class OemSynchronizationHelper : NotificationBase, IOemSynchronizationHelper
    {
        public OemSynchronizationHelper(OemSynchronizationControlClient controlClient)
        {
            this.controlClient = controlClient;

            // These subscriptions must match the removals in Dispose one to one, or the client's
            // event delegates keep this helper reachable.
            this.controlClient.Finished += ControlClient_Finished;
            this.controlClient.FrameComplete += ControlClient_FrameComplete;
            this.controlClient.FrameStarted += ControlClient_FrameStarted;
            this.controlClient.Started += ControlClient_Started;
            this.controlClient.Faulted += ControlClient_ServerFaulted;
            this.controlClient.Disconnected += ControlClient_ServerDisconnected;
            this.controlClient.Closed += ControlClient_ServerClosed;

            // Reads the state once so the getter has a value before any change notification; after
            // this it is only updated by the PropertyChanged handler.
            this.oemSynchronizationState = this.controlClient.PropertyBag.GetValue<OemSynchronizationPropertyId, OemSynchronizationStates>(OemSynchronizationPropertyId.State);
            // Capabilities are read once here, so the capability helper reflects the server at
            // construction.
            this.Capabilities = new OemSynchronizationCapabilityHelper(controlClient);
             
            this.controlClient.PropertyBag.PropertyChanged += ControlClient_PropertyBag_PropertyChanged;
        }
                
        #region Event Handlers

        /// <summary>
        /// Each relay passes on the client's sender, so subscribers see the control client rather
        /// than this helper as the sender.
        /// </summary>
        private void ControlClient_Finished(object sender, ScanResultEventArgs e)
        {
            Finished?.Invoke(sender, e);
        }

        private void ControlClient_FrameComplete(object sender, FrameCountEventArgs e)
        {
            FrameComplete?.Invoke(sender, e);
        }

        private void ControlClient_FrameStarted(object sender, FrameCountEventArgs e)
        {
            FrameStarted?.Invoke(sender, e);
        }

        private void ControlClient_PropertyBag_PropertyChanged(object sender, PropertyObjectChangedEventArgs e)
        {            
            // FullPath must be an OemSynchronizationPropertyId member name or a numeric string to
            // parse; other paths are ignored, and of the parsed ids only State is acted on.
            if (Enum.TryParse(e.FullPath, out OemSynchronizationPropertyId pid))
            {
                switch (pid)
                {
                    case OemSynchronizationPropertyId.State:
                        // The new state is converted through its string, so it must be a name or
                        // number of an OemSynchronizationStates member; otherwise Enum.Parse
                        // throws inside the event handler.
                        OemSynchronizationState = (OemSynchronizationStates)Enum.Parse(typeof(OemSynchronizationStates), e.State.ToString());
                        break;
                }             
            }
        }

        private void ControlClient_Started(object sender, EventArgs e)
        {
            Started?.Invoke(sender, e);
        }

        private void ControlClient_ServerFaulted(object sender, EventArgs e)
        {
            ServerFaulted?.Invoke(sender, e);
        }

        private void ControlClient_ServerDisconnected(object sender, EventArgs e)
        {
            ServerDisconnected?.Invoke(sender, e);
        }

        private void ControlClient_ServerClosed(object sender, EventArgs e)
        {
            ServerClosed?.Invoke(sender, e);
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Errors from disposing the capabilities are swallowed so the unsubscriptions below still
        /// run.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {

                if (Capabilities != null)
                {
                    try
                    {
                        Capabilities.Dispose();
                    }
                    catch { }
                    Capabilities = null;
                }
                 
                // The control client is only unsubscribed from, not disposed.
                controlClient.PropertyBag.PropertyChanged -= ControlClient_PropertyBag_PropertyChanged;

                controlClient.Finished -= ControlClient_Finished;
                controlClient.FrameComplete -= ControlClient_FrameComplete;
                controlClient.FrameStarted -= ControlClient_FrameStarted;
                controlClient.Started -= ControlClient_Started;
                controlClient.Faulted -= ControlClient_ServerFaulted;
                controlClient.Disconnected -= ControlClient_ServerDisconnected;
                controlClient.Closed -= ControlClient_ServerClosed;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region IOemSynchronizationHelper

        public event EventHandler<ScanResultEventArgs> Finished;

        public event EventHandler<FrameCountEventArgs> FrameComplete;

        public event EventHandler<FrameCountEventArgs> FrameStarted;

        public event EventHandler Started;
        public event EventHandler ServerFaulted;
        public event EventHandler ServerDisconnected;
        public event EventHandler ServerClosed;

        /// <summary>
        /// Set to null by Dispose, so reading it after disposal gives null.
        /// </summary>
        public IOemSynchronizationCapabilityHelper Capabilities { get; private set; }

        /// <summary>
        /// The diagnostic counters and settings below are not cached: each get or set goes through
        /// the client's property bag.
        /// </summary>
        public UInt32 Diagnostic_FrameCount
        {
            get { return controlClient.PropertyBag.GetValue<OemSynchronizationPropertyId, UInt32>(OemSynchronizationPropertyId.Diagnostic_FrameCount); }
        }

        public UInt16 Diagnostic_LineCount
        {
            get { return controlClient.PropertyBag.GetValue<OemSynchronizationPropertyId, UInt16>(OemSynchronizationPropertyId.Diagnostic_LineCount); }
        }

        public UInt32 Diagnostic_PixelCount
        {
            get { return controlClient.PropertyBag.GetValue<OemSynchronizationPropertyId, UInt32>(OemSynchronizationPropertyId.Diagnostic_PixelCount); }
        }

        public OemSynchronizationMode OemSynchronizationMode
        {
            get { return controlClient.PropertyBag.GetValue<OemSynchronizationPropertyId, OemSynchronizationMode>(OemSynchronizationPropertyId.Mode); }
            // Changing the mode changes which checks SetupScan applies on its next call.
            set { controlClient.PropertyBag.SetValue(OemSynchronizationPropertyId.Mode, value); }
        }

        /// <summary>
        /// Unlike the other properties, this one is served from the field that the PropertyChanged
        /// handler keeps current.
        /// </summary>
        public OemSynchronizationStates OemSynchronizationState
        {
            get { return oemSynchronizationState; }
            // Raises PropertyChanged only on a real change, so repeated notifications of the same
            // state stay silent.
            private set
            {
                if (value != OemSynchronizationState)
                {
                    oemSynchronizationState = value;

                    RaisePropertyChanged(nameof(OemSynchronizationState));
                }
            }
        }

        public Boolean OemSynchronizationThrottle
        {
            get { return controlClient.PropertyBag.GetValue<OemSynchronizationPropertyId, Boolean>(OemSynchronizationPropertyId.Throttle); }
            set { controlClient.PropertyBag.SetValue(OemSynchronizationPropertyId.Throttle, value); }
        }

        public Boolean OemSynchronizationThrottleEnable
        {
            get { return controlClient.PropertyBag.GetValue<OemSynchronizationPropertyId, Boolean>(OemSynchronizationPropertyId.ThrottleEnable); }
            set { controlClient.PropertyBag.SetValue(OemSynchronizationPropertyId.ThrottleEnable, value); }
        }
         
        /// <summary>
        /// Raster mode passes any non-empty collection through; other modes accept only one line or
        /// rectangle shape with at most 65535 steps on its first line. For example, a rectangle
        /// whose first line has 70000 steps is rejected here before reaching the client.
        /// </summary>
        public void SetupScan(IScanObjectCollection scanObjectCollection, Int32 numberOfScanFrames, Size pixelSize)
        {
            if (scanObjectCollection == null || scanObjectCollection.Count == 0)
            {
                throw new InvalidOperationException("scanObjectCollection is null or empty");
            }

            var shape = scanObjectCollection[0].Shape;
            // OemSynchronizationMode is read from the property bag here and again for each error
            // message.
            if (OemSynchronizationMode != OemSynchronizationMode.Raster)
            {
                if (scanObjectCollection.ScanObjects.Count > 1)
                {
                    throw new InvalidOperationException($"Currently only 1 scan object is supported when in {OemSynchronizationMode} mode");
                }

                if (!(shape is ILineScanShape || shape is IRectangleScanShape))
                {
                    throw new InvalidOperationException($"Currently only support a single line scan or rectangle scan shape when in {OemSynchronizationMode} mode");
                }

                // Only the first line is checked; First throws if the shape has no lines.
                if (shape.Lines.First().LineSteps > UInt16.MaxValue)
                {
                    throw new InvalidOperationException($"A maximum of {UInt16.MaxValue} pixels per line is supported in {OemSynchronizationMode} mode");
                }
            }

            controlClient.SetupScan(scanObjectCollection, numberOfScanFrames, pixelSize);
        }

        /// <summary>
        /// StartScan and StopScan pass straight to the client with no check of the cached state.
        /// </summary>
        public void StartScan()
        {
            controlClient.StartScan();
        }

        public void StopScan(ScanStopMode scanStopMode)
        {
            controlClient.StopScan(scanStopMode);
        }

        /// <summary>
        /// The value is written as given; it is not checked against Capabilities.TimePerPixel_us
        /// here.
        /// </summary>
        public Double TimePerPixel_us
        {
            get { return controlClient.PropertyBag.GetValue<OemSynchronizationPropertyId, Double>(OemSynchronizationPropertyId.TimePerPixel_us); }
            set { controlClient.PropertyBag.SetValue(OemSynchronizationPropertyId.TimePerPixel_us, value); }
        }

        public Double TimeSyncToPixelStart_us
        {
            get { return controlClient.PropertyBag.GetValue<OemSynchronizationPropertyId, Double>(OemSynchronizationPropertyId.TimeSyncToPixelStart_us); }
            set { controlClient.PropertyBag.SetValue(OemSynchronizationPropertyId.TimeSyncToPixelStart_us, value); }
        }

        #endregion

        private readonly OemSynchronizationControlClient controlClient;
        private OemSynchronizationStates oemSynchronizationState;
    }
}
