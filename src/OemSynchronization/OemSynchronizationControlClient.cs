/*
 * WCF duplex client for the OEM synchronization service: scan commands go out over the channel,
 * and the service's notify callbacks arrive on this same object and are raised as internal events.
 * OemSynchronizationHelper subscribes to these events and relays them publicly, passing this
 * client as the sender.
 */
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Logging;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.Scan;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;
using System;
using System.ServiceModel;
using System.Windows;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSynchronization
{
    /// <summary>
    /// Callbacks are not posted to the caller's synchronization context and may run concurrently,
    /// so event handlers can be called on WCF threads and at the same time as each other.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class OemSynchronizationControlClient :
        SaturnControlClientBase<ISaturnOEMSynchronizationNotify, ISaturnOEMSynchronizationControl>,
        ISaturnOEMSynchronizationNotify,
        IPropertyBagCallbackContractWCF
    {
        internal event EventHandler<ScanResultEventArgs> Finished;

        internal event EventHandler<FrameCountEventArgs> FrameComplete;

        internal event EventHandler<FrameCountEventArgs> FrameStarted;

        internal event EventHandler Started;

        public OemSynchronizationControlClient(Uri address) : base(address)
        {
        }

        /// <summary>
        /// Supplies the base with this type's static logger.
        /// </summary>
        protected override ILog Log
        {
            get { return LocalLog; }
        }

        /// <summary>
        /// Commands forward to the channel unchanged; no local checks are made here.
        /// </summary>
        internal void SetupScan(IScanObjectCollection scanObjectCollection, int numberOfScanFrames, Size pixelSize)
        {
            Channel.SetupScan(scanObjectCollection, numberOfScanFrames, pixelSize);
        }

        internal void StartScan()
        {
            Channel.StartScan();
        }

        internal void StopScan(ScanStopMode scanStopMode)
        {
            Channel.StopScan(scanStopMode);
        }


        /// <summary>
        /// Each callback builds its event args and raises the event inside
        /// LoggingHelpers.WrappedAction; with no subscribers nothing is raised.
        /// </summary>
        void ISaturnOEMSynchronizationNotify.Finished(ScanResult scanResult)
        {
            LoggingHelpers.WrappedAction(() =>
            {
                Finished?.Invoke(this, new ScanResultEventArgs(scanResult));
            }, true);
        }

        void ISaturnOEMSynchronizationNotify.FrameComplete(int framesScanned)
        {
            LoggingHelpers.WrappedAction(() =>
            {
                FrameComplete?.Invoke(this, new FrameCountEventArgs(framesScanned));
            }, true);
        }

        void ISaturnOEMSynchronizationNotify.FrameStarted(int frameNumber)
        {
            LoggingHelpers.WrappedAction(() =>
            {
                FrameStarted?.Invoke(this, new FrameCountEventArgs(frameNumber));
            }, true);
        }

        void ISaturnOEMSynchronizationNotify.Started()
        {
            LoggingHelpers.WrappedAction(() =>
            {
                Started?.Invoke(this, EventArgs.Empty);
            }, true);
        }

        private static readonly ILog LocalLog = LogManager.GetLogger(typeof(OemSynchronizationControlClient));
    }
}
