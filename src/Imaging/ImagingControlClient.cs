using log4net;
using log4net.Util;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;
using NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication;
using System;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Logging;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
using System.ServiceModel;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging
{
    /// <summary>
    /// Imaging control client
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public sealed class ImagingControlClient : SaturnControlClientBase<IImagingNotify, IImagingControl>,
        IImagingNotify, IImagingDataNotify, ISaturnAcquisitionControlClient
    {
        /// <summary>
        /// Log object
        /// </summary>
        private static readonly ILog LocalLog = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ImagingClientProxy imagingClientProxy;

        protected override ILog Log
        {
            get { return LocalLog; }
        }

        /// <summary>
        /// Imaging server connection.
        /// </summary>
        /// <param name="address">The server connection URI.</param>
        /// <param name="clientId">The client identifier.</param>
        public ImagingControlClient(Uri address, string clientId)
            : base(address)
        {
            // The proxy takes this client as its data callback, so received packets come back
            // through IImagingDataNotify.DataAcquired.
            imagingClientProxy = new ImagingClientProxy(this);
            imagingClientProxy.ConnectionFaulted += OnClientProxyFaulted;
            // Connect runs after the fault handler is attached, so a fault raised while connecting
            // is still reported.
            imagingClientProxy.Connect(this, "ImagingControlClient (" + clientId + ")");
        }

        /// <summary>
        /// Unsubscribes before raising Faulted, so a fault is reported to InvokeFaulted at most
        /// once for each proxy.
        /// </summary>
        private void OnClientProxyFaulted(object sender, EventArgs e)
        {
            imagingClientProxy.ConnectionFaulted -= OnClientProxyFaulted;
            InvokeFaulted();
        }

        /// <summary>
        /// Fetches the servers connection URI.
        /// This must be called to ensure the next service connection uri is correct.
        /// </summary>
        /// <exception cref="System.ServiceModel.FaultException">Thrown when proxy is disconnected.</exception>
        /// <exception cref="Exception">Thrown when exception occurs during serialization</exception>
        public Uri FetchServerConnectionUri()
        {
            return Channel.FetchServerConnectionUri();
        }

        /// <summary>
        /// Initializes the serializer.
        /// </summary>
        /// <param name="version">The serializer version.</param>
        /// <exception cref="System.ServiceModel.FaultException">Thrown when proxy is disconnected.</exception>
        /// <exception cref="Exception">Thrown when exception occurs during serialization</exception>
        public void InitializeSerializer(byte version)
        {
            Channel.InitializeSerializer(version);
        }

        /// <summary>
        /// Request for pings that the server can use to detect client failure for connection timeouts.
        /// </summary>
        public void ListenForPing()
        {
            Channel.ListenForPing();
        }

        /// <summary>
        /// Causes the imaging server to start data acquisition.
        /// </summary>
        internal void StartAcquisition()
        {
            Channel.StartAcquisition();
        }

        /// <summary>
        /// Causes the server to stop sending acquisition data.
        /// </summary>
        internal void StopAcquisition()
        {
            Channel.StopAcquisition();
        }

        /// <summary>
        /// Causes the server to pause sending acquisition data.
        /// </summary>
        /// <returns>Whether the pause operation was successful.</returns>
        internal bool TryPauseAcquisition()
        {
            return Channel.TryPauseAcquisition();
        }
        /// <summary>
        /// Causes the server to resume sending acquisition data.
        /// </summary>
        /// <returns>Whether the resume operation was successful.</returns>
        public bool TryResumeAcquisition()
        {
            return Channel.TryResumeAcquisition();
        }

        #region IImagingDataNotify Members

        /// <summary>
        /// This is the notification sent by the server.
        /// </summary>
        /// <param name="imagingInputIndex">The imaging input index.</param>
        /// <param name="inputPacketId">The input packet id.</param>
        /// <param name="data">The data.</param>
        void IImagingDataNotify.DataAcquired(byte imagingInputIndex, int inputPacketId, byte[] data)
        {
            // DebugExt takes a lambda, so the message is only formatted when debug logging is
            // enabled.
            LocalLog.DebugExt(() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "DataAcquired ImagingInputIndex ({0}) InputPacketId ({1})",
                imagingInputIndex, inputPacketId));

            // The callback behavior is ConcurrencyMode.Multiple, so notifications can arrive on
            // several threads at once. The lock delivers DataAcquired to subscribers one
            // notification at a time.
            lock (dataAcquiredNotificationLockObject)
            {
                // If enabled we need to log how long we spend in this thread!
                LoggingHelpers.WrappedAction(() =>
                {
                    // If no handler is subscribed, DataAcquired is null and the data is dropped.
                    DataAcquired?.Invoke(this, new ImagingInputDataEventArgs(imagingInputIndex, inputPacketId, data));
                }, false);
            }
        }
        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes", 
            Justification = "Function is only called by the server")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
        MessageId = "NORVOLOR.EnterpriseLibrary.Validation.Validator.ValidateAndThrow(System.Object,System.String)", 
            Justification = "Child type properties are validated on the server")]
        void IImagingDataNotify.Flush()
        {
            // Only use on server
        }
        #endregion IImagingDataNotify Members

        /// <summary>
        /// The proxy is disposed before the base client, so the data connection closes before the
        /// control channel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                imagingClientProxy.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Implement ISaturnControlClient
        internal event EventHandler<ImagingInputDataEventArgs> DataAcquired;
        /// <summary>
        /// The lock object is assigned by its field initializer, which runs before the constructor
        /// body, so it exists before Connect can deliver any data.
        /// </summary>
        private object dataAcquiredNotificationLockObject = new object();

        #endregion Implement ISaturnControlClient
    }
}
