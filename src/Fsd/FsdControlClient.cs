/*
 * Client for the FSD control service over a WCF duplex channel. Commands such as start, stop,
 * pause, resume and serializer setup go straight to the Channel, while a separate
 * ImagingClientProxy carries data notifications back to this object. Data packets arriving through
 * IImagingDataNotify.DataAcquired are republished as the internal DataAcquired event, which the
 * acquisition helper subscribes to. A fault on the imaging proxy becomes this client's own Faulted
 * notification, and disposal closes the proxy before the base channel.
 */
using System;
using System.ServiceModel;
using log4net;
using log4net.Util;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Logging;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd;

/// <summary>
/// Callbacks run on WCF threads without a synchronization context and may overlap, so the
/// DataAcquired event accessors take a lock.
/// </summary>
[CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
public sealed class FsdControlClient : SaturnControlClientBase<IImagingNotify, IFsdControl>,
                                       IImagingNotify, IImagingDataNotify, ISaturnAcquisitionControlClient
{
    #region Public Constructors

    public FsdControlClient(Uri address, string clientId)
        : base(address)
    {
        // The proxy is created and its fault handler attached before Connect, so a fault raised
        // while connecting still reaches OnClientProxyFaulted.
        imagingClientProxy = new ImagingClientProxy(this);
        imagingClientProxy.ConnectionFaulted += OnClientProxyFaulted;
        imagingClientProxy.Connect(this, $"FsdControlClient ({clientId})");
    }

    #endregion Public Constructors

    #region Private Fields

    private readonly ImagingClientProxy imagingClientProxy;
    private static readonly ILog LocalLog = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    private object dataAcquiredLock = new();

    #endregion Private Fields

    #region Private Events

    private event EventHandler<ImagingInputDataEventArgs> dataAcquired;

    #endregion Private Events

    #region Internal Events

    internal event EventHandler<ImagingInputDataEventArgs> DataAcquired
    {
        add
        {
            lock (dataAcquiredLock)
            {
                // Removing before adding means a handler subscribed twice is still invoked only
                // once per packet.
                dataAcquired -= value;
                dataAcquired += value;
            }
        }
        remove
        {
            lock (dataAcquiredLock)
            {
                dataAcquired -= value;
            }
        }
    }

    #endregion Internal Events

    #region Private Properties

    protected override ILog Log => LocalLog;

    #endregion Private Properties

    #region Public Methods

    public Uri FetchServerConnectionUri()
    {
        return Channel.FetchServerConnectionUri();
    }

    void IImagingDataNotify.DataAcquired(byte sourceId, int packetId, byte[] data)
    {
        Log.DebugExt(() => FormattableString.Invariant($"DataAcquired SourceId ({sourceId}) PacketId ({packetId})"));

        LoggingHelpers.WrappedAction(() =>
        {
            // The null-conditional call reads the event field once, so a handler removed
            // concurrently cannot cause a null dereference; the invocation is wrapped by
            // LoggingHelpers.WrappedAction.
            dataAcquired?.Invoke(this, new ImagingInputDataEventArgs(sourceId, packetId, data));
        });
    }

    void IImagingDataNotify.Flush()
    {
        // Ignore Fsd doesn't use flush functionality
    }

    public void InitializeSerializer(byte version)
    {
        Channel.InitializeSerializer(version);
    }

    public void ListenForPing()
    {
        Channel.ListenForPing();
    }

    #endregion Public Methods

    #region Protected Methods

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The imaging proxy is owned by this client and is released only on explicit disposal,
            // not from a finalizer.
            imagingClientProxy.Dispose();
        }

        base.Dispose(disposing);
    }

    #endregion Protected Methods

    #region Internal Methods

    internal void StartAcquisition()
    {
        try
        {
            Channel.StartAcquisition();
        }
        catch (Exception)
        {
            throw;
        }
    }

    internal void StartSinglePixelAcquisition()
    {
        Channel.StartAcquisition();
    }

    internal void StopAcquisition()
    {
        try
        {
            Channel.StopAcquisition();
        }
        catch (FaultException<AcquisitionNotInProgressFault>)
        {
            // Ignored This fault indicates that clean up steps are being followed and are simply reacting to this fault
            // therefor it is ignored.
        }
        catch (Exception)
        {
            throw;
        }
    }

    internal bool TryPauseAcquisition()
    {
        return Channel.TryPauseAcquisition();
    }

    internal bool TryResumeAcquisition()
    {
        return Channel.TryResumeAcquisition();
    }

    #endregion Internal Methods

    #region Private Methods

    private void OnClientProxyFaulted(object sender, EventArgs e)
    {
        // Unsubscribes first so a repeated proxy fault raises Faulted for this client only once.
        imagingClientProxy.ConnectionFaulted -= OnClientProxyFaulted;
        InvokeFaulted();
    }

    #endregion Private Methods
}
