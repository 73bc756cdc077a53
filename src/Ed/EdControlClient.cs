using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.ServiceModel;

using JetBrains.Annotations;

using log4net;
using log4net.Util;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Logging;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed
{
    /// <summary>
    /// One of the three client interfaces to the Ed server side
    /// implementation.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public sealed class EdControlClient : SaturnControlClientBase<IEdNotify, IEdControl> ,IEdNotify, ISaturnPausableAcquisitionNotify, IEdDataNotify, ISaturnAcquisitionControlClient
    {
        /// <summary>
        /// Logger used by this type
        /// </summary>
        private static readonly ILog LogValue = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Intended to bridge invoking actions on
        /// the proxy and data received on the proxy.
        /// </summary>
        private readonly EdClientProxy edClientProxy;

        /// <summary>
        /// Exposed by this object to receive the callback
        /// calls from Ed server/Data client proxy.
        /// </summary>
        [CanBeNull]
        internal event EventHandler<EdSegmentDataEventArgs> DataAcquired;

        /// <summary>
        /// Initializes a new instance of the <see cref="EdControlClient"/> class.
        /// </summary>
        /// <param name="address">
        /// The address of the Ed service
        /// </param>
        public EdControlClient([NotNull] Uri address, [NotNull] string clientId)
        :
            base(address)
        {
            // The proxy is given this object as its data callback, so data from the wire comes
            // back through IEdDataNotify.DataAcquired.
            this.edClientProxy = new EdClientProxy(this);
            // The fault handler is attached before Connect, so a fault raised while connecting is
            // still reported.
            this.edClientProxy.ConnectionFaulted += OnClientProxyFaulted;
            this.edClientProxy.Connect(this, $"EdControlClient ({clientId})");
        }

        /// <summary>
        /// Called when the <see cref="EdClientProxy"/> fails to decode something off the wire. Assume that the connection is no
        /// longer valid and expose that failure to this classes clients.
        /// </summary>
        /// <param name="sender">The client proxy</param>
        /// <param name="e">Empty arguments, not used.</param>
        private void OnClientProxyFaulted(object sender, EventArgs e)
        {
            // Detaches itself first, so at most one fault is passed on for each proxy.
            this.edClientProxy.ConnectionFaulted -= OnClientProxyFaulted;

            // note protected method access
            this.InvokeFaulted();
        }

        /// <summary>
        /// Protected implementation of Dispose pattern.
        /// </summary>
        /// <param name="disposing">
        /// if set to <c>true</c> [disposing].
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The data proxy is disposed before the base class closes the control channel.
                this.edClientProxy.Dispose();
            }

            base.Dispose(disposing);
        }

        #region implementation of IEdControl

        /// <summary>
        /// Deletes the calibration data.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public void DeleteCalibrationData(string fileName)
        {
            Channel.DeleteCalibrationData(fileName);
        }

        /// <summary>
        /// Gets the detector data storage information.
        /// </summary>
        /// <returns>
        /// The detector data storage information.
        /// </returns>
        public DetectorDataStorageInfo GetDetectorDataStorageInfo()
        {
            return Channel.GetDetectorDataStorageInfo();
        }

        /// <summary>
        /// List calibration files
        /// </summary>
        /// <returns>
        /// A collection of file names
        /// </returns>
        public Collection<string> ListCalibrationFiles()
        {
            return Channel.ListCalibrationFiles();
        }

        /// <summary>
        /// Reads the calibration data.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>
        /// The data as a byte[]
        /// </returns>
        public byte[] ReadCalibrationData(string fileName)
        {
            return Channel.ReadCalibrationData(fileName);
        }

        /// <inheritdoc />
        public byte[] ReadDetectorData(uint startOffset, uint lengthBytes)
        {
            return Channel.ReadDetectorData(startOffset, lengthBytes);
        }

        /// <summary>
        /// Start Acquisition.
        /// </summary>
        /// <param name="syncMode">Synchronization Mode.</param>
        public void StartAcquisition(EdSynchronizationMode syncMode)
        {
            Channel.StartAcquisition(syncMode);
        }

        /// <summary>
        /// Start ADC sampling acquisition
        /// </summary>
        /// <param name="adcSampleSelectMode">The ADC sample select mode.</param>
        /// <param name="adcSamplePeriod">The ADC sample period.</param>
        /// <param name="numberOfSampleSets">The number of sample sets.</param>
        public void StartAdcSampleAcquisition(
            EdAdcSampleSelectMode adcSampleSelectMode,
            EdAdcSamplePeriod adcSamplePeriod,
            int numberOfSampleSets)
        {
            Channel.StartAdcSampleAcquisition(adcSampleSelectMode, adcSamplePeriod, numberOfSampleSets);
        }

        /// <summary>
        /// Stop Acquisition.
        /// </summary>
        public void StopAcquisition(EdStopMode stopMode)
        {
            Channel.StopAcquisition(stopMode);
        }

        /// <summary>
        /// Writes the calibration data.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="data">The data.</param>
        public void WriteCalibrationData(string fileName, byte[] data)
        {
            Channel.WriteCalibrationData(fileName, data);
        }

        /// <inheritdoc />
        public void WriteDetectorData(uint startOffset, byte[] data)
        {
            Channel.WriteDetectorData(startOffset, data);
        }

        #endregion

        #region Implementation of IEdDataNotify

        /// <summary>
        /// Called by the client proxy object when
        /// data is received from the wire.
        /// </summary>
        /// <param name="segmentIndex"></param>
        /// <param name="segmentPacketId"></param>
        /// <param name="dataOffset"></param>
        /// <param name="dataLength"></param>
        /// <param name="data"></param>
        void IEdDataNotify.DataAcquired(
            byte segmentIndex,
            int segmentPacketId,
            int dataOffset,
            int dataLength,
            byte[] data)
        {
            // A lambda is used so the message is only formatted when debug logging is on.
            LogValue.DebugExt(() => FormattableString.Invariant($"DataAcquired SegmentIndex ({segmentIndex}) SegmentPacketId ({segmentPacketId})"));

            // not sure if multiple clients will be calling WCF callbacks serially
            // if that is done then I would rather not lock but when the power is on
            // always to be safe.
            lock (this.dataAcquiredNotificationLockObject)
            {
                // Invoked under the lock, so subscribers are called one at a time even though the
                // callback behaviour allows several threads. The false argument goes to
                // LoggingHelpers.WrappedAction.
                LoggingHelpers.WrappedAction(
                    () =>
                        {
                            // Subscribers receive the shared packet buffer, not a copy.
                            this.DataAcquired?.Invoke(this, new EdSegmentDataEventArgs(segmentIndex, segmentPacketId, dataOffset, dataLength, data));
                        },
                     false);
            }
        }

        /// <summary>
        /// Object used to prevent write access to packet data while it
        /// is being written by a client to the EdSegmentData
        /// </summary>
        private object dataAcquiredNotificationLockObject = new object();

        #endregion

        #region Implementation of ISaturnAcquisitionControlClient

        /// <summary>
        /// These calls go to the acquisition operations that IEdControl inherits from
        /// ISaturnAcquisitionControl.
        /// </summary>
        public Uri FetchServerConnectionUri()
        {
            return Channel.FetchServerConnectionUri();
        }

        public void InitializeSerializer(byte version)
        {
            Channel.InitializeSerializer(version);
        }

        public void ListenForPing()
        {
            Channel.ListenForPing();
        }

        #endregion

        /// <summary>
        /// Returns whatever the server reports as the result of the pause request.
        /// </summary>
        public bool TryPauseAcquisition()
        {
            return Channel.TryPauseAcquisition();
        }

        public bool TryResumeAcquisition()
        {
            return Channel.TryResumeAcquisition();
        }

        /// <inheritdoc />
        protected override ILog Log => LogValue;
    }
}
