/*
 * Base for duplex WCF control clients. It owns a channel factory whose callback target is the
 * client itself, hands out a working channel on demand, and exposes the server's property bag
 * through a client that calls whatever channel is current. Under a lock, the Channel getter reuses
 * a created, opening or opened channel, aborts a faulted one, and otherwise creates a new one.
 * Factory Closed and Faulted and the server's Disconnected callback are re-raised as public events
 * that register each handler once. Dispose drops the factory, disposes the property bag client,
 * then closes or aborts the last channel.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using log4net.Util;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common
{
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public abstract class SaturnControlClientBase<TNotifyInterface, TServerControlInterface> : IDisposable, IPropertyBagControlClient, ISaturnServerNotify, IPropertyBagCallbackContractWCF
        where TNotifyInterface : ISaturnServerNotify, IPropertyBagCallbackContractWCF
        where TServerControlInterface : ISaturnServerControl, IPropertyBagContractWCF
    {
        #region Private Fields

        /// <summary>
        /// Serializes the checks and channel creation in Channel, so concurrent callers share one
        /// new channel.
        /// </summary>
        private readonly object syncObject;
        private TServerControlInterface channel;
        /// <summary>
        /// Built from a delegate instead of a channel, so every property bag call goes through
        /// Channel and picks up a replacement channel.
        /// </summary>
        private PropertyBagWCFClient propertyBagWCFClient;
        private DuplexChannelFactory<TServerControlInterface> channelFactory;
        private bool disposed;

        #endregion

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Assigning null runs the property setter, which unhooks and closes the old
                // factory.
                this.ChannelFactory = null;

                this.propertyBagWCFClient.Dispose();
                this.propertyBagWCFClient = null;

                // Ensure Control Connection is closed.
                var proxyChannel = this.channel as ICommunicationObject;
                // An open or opening channel is closed gracefully, and aborted if that fails. A
                // faulted one can only be aborted, since Close would throw. Channels in other
                // states are just dropped.
                switch (proxyChannel?.State)
                {
                    case CommunicationState.Opened:
                    case CommunicationState.Opening:
                        try
                        {
                            proxyChannel.Close();
                        }
                        catch (Exception exception) when (exception is CommunicationException || exception is TimeoutException)
                        {
                            proxyChannel.Abort();
                        }
                        break;
                    case CommunicationState.Faulted:
                        proxyChannel.Abort();
                        break;
                }

                // Cleared so IsConnected reports false from now on.
                this.channel = default;
            }

            this.disposed = true;
        }

        #endregion

        #region Protected Constructors

        /// <summary>
        /// Creates the client for the server control connection.
        /// </summary>
        /// <param name="address">
        /// The address of the server control connection.
        /// </param>
        protected SaturnControlClientBase(Uri address)
        {
            this.syncObject = new object();

            // The client passes itself as the callback instance, so server notifications arrive on
            // this object's ISaturnServerNotify and IPropertyBagCallbackContractWCF members and on
            // its subclass.
            this.ChannelFactory = new DuplexChannelFactory<TServerControlInterface>(this, BindingHelper.GetBindingForAddress(address), new EndpointAddress(address));

            // Initialise the per-channel property bag client
            this.propertyBagWCFClient = new PropertyBagWCFClient(() => this.Channel);
        }

        /// <summary>
        /// Same as the other constructor, except that the binding gets the given maximum message
        /// size and buffer pool size.
        /// </summary>
        protected SaturnControlClientBase(Uri address, int maxPackageSize, int maxBufferPoolSize)
        {
            this.syncObject = new object();

            this.ChannelFactory = new DuplexChannelFactory<TServerControlInterface>(this, BindingHelper.GetBindingForAddress(address, maxPackageSize, maxBufferPoolSize), new EndpointAddress(address));

            // Initialise the per-channel property bag client
            this.propertyBagWCFClient = new PropertyBagWCFClient(() => this.Channel);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns a valid WCF service channel no matter what the current state of the connection.
        /// Takes care of re-creating the connection when necessary from the ChannelFactory.
        /// </summary>
        protected TServerControlInterface Channel
        {
            get
            {
                lock (this.syncObject)
                {
                    // A null channel, or one that is closing or closed, falls through to creating
                    // a new one; a faulted one is aborted first.
                    if (this.channel is ICommunicationObject communicationObject)
                    {
                        switch (communicationObject.State)
                        {
                            case CommunicationState.Created:
                            case CommunicationState.Opening:
                            case CommunicationState.Opened:
                                return this.channel;
                            case CommunicationState.Faulted:
                                this.Log.WarnExt(() => FormattableString.Invariant($"The WCF channel no longer usable as current state is: {communicationObject.State}"));
                                communicationObject.Abort();
                                break;
                        }
                    }

                    try
                    {
                        this.channel = this.ChannelFactory.CreateChannel();
                        this.Log.DebugExt(() => FormattableString.Invariant($"A new WCF channel has been created"));
                        return this.channel;
                    }
                    catch (Exception exception)
                    {
                        this.Log.ErrorExt(() => FormattableString.Invariant($"get_Channel raised a {exception.GetType().Name}."), exception);
                    }

                    // If creation fails, the error is logged and the old field value is returned,
                    // which can be an aborted channel or the default value.
                    return this.channel;
                }
            }
        }

        public bool IsConnected
        {
            get
            {
                // Reads the field without the lock and without creating a channel. It is true only
                // while the last created channel is open, so one that is merely created reports
                // false.
                return this.channel is ICommunicationObject proxyChannel && proxyChannel.State == CommunicationState.Opened;
            }
        }

        #endregion

        #region Public Events/Event Listeners

        #region WCF Events

        #region Closed

        private readonly object closedLock = new object();
        private event EventHandler closed;
        public event EventHandler Closed
        {
            add
            {
                lock (this.closedLock)
                {
                    // Removing before adding keeps each handler registered once, so subscribing
                    // the same handler twice still calls it once.
                    this.closed -= value;
                    this.closed += value;
                }
            }
            remove
            {
                lock (this.closedLock)
                {
                    this.closed -= value;
                }
            }
        }

        private void ChannelFactory_Closed(object sender, EventArgs e)
        {
            this.Log.DebugExt(() => FormattableString.Invariant($"ChannelFactory_Closed"));
            // Raised with this client as sender, not the factory.
            this.closed?.Invoke(this, EventArgs.Empty);
        }
        #endregion Closed

        #region Faulted

        private readonly object faultedLock = new object();
        private event EventHandler faulted;
        public event EventHandler Faulted
        {
            add
            {
                lock (this.faultedLock)
                {
                    // Same remove-then-add rule as Closed.
                    this.faulted -= value;
                    this.faulted += value;
                }
            }
            remove
            {
                lock (this.faultedLock)
                {
                    this.faulted -= value;
                }
            }
        }

        private void ChannelFactory_Faulted(object sender, EventArgs e)
        {
            this.Log.DebugExt(() => FormattableString.Invariant($"ChannelFactory_Faulted"));
            this.InvokeFaulted();
        }

        /// <summary>
        /// Protected so subclasses can report faults they detect through the same event.
        /// </summary>
        protected void InvokeFaulted()
        {
            this.faulted?.Invoke(this, EventArgs.Empty);
        }

        #endregion Faulted

        #region Disconnected

        private readonly object disconnectedLock = new object();
        private event EventHandler disconnected;

        public event EventHandler Disconnected
        {
            add
            {
                lock (this.disconnectedLock)
                {
                    this.disconnected -= value;
                    this.disconnected += value;
                }
            }
            remove
            {
                lock (this.disconnectedLock)
                {
                    this.disconnected -= value;
                }
            }
        }

        void ISaturnServerNotify.Disconnected()
        {
            // WARNING: Due to the callback behaviour of the session you must yield immediately via a Task in 
            // order to be able to tidy up your connection from another thread.
            Task.Factory.StartNew(() =>
                    {
                        // Runs on a pool thread after the callback has returned, so a handler may
                        // tear down this client.
                        this.Log.DebugExt(() => FormattableString.Invariant($"IServerNotify.Disconnected"));
                        this.disconnected?.Invoke(this, EventArgs.Empty);
                    },
                    CancellationToken.None,
                    TaskCreationOptions.None,
                    TaskScheduler.Default);
        }
        #endregion Disconnected

        #endregion WCF Events+Listeners

        #region Public UICommands

        #region IPropertyBagCallbackContractWCF
        void IPropertyBagCallbackContractWCF.PropertyBagEvent(string newEvents)
        {
            // The null-conditional drops events that arrive after Dispose has cleared the property
            // bag client.
            this.PropertyBagWCFClient?.PropertyBagEvent(newEvents);
        }

        /// <summary>
        /// The same object as PropertyBagWCFClient seen as IPropertyBag, and null after Dispose.
        /// </summary>
        public IPropertyBag PropertyBag
        {
            get { return this.PropertyBagWCFClient; }
        }
        #endregion IPropertyBagCallbackContractWCF

        #endregion  //Public UICommands

        #endregion //Public Events/Event Listeners

        #region Protected Properties

        protected abstract ILog Log { get; }

        private DuplexChannelFactory<TServerControlInterface> ChannelFactory
        {
            get { return this.channelFactory; }
            set
            {
                // The old factory is unhooked before it is closed, so its own Closed event does
                // not reach subscribers. A factory that fails to close is aborted, and the swap
                // always goes ahead.
                if (this.ChannelFactory != null)
                {
                    try
                    {
                        this.ChannelFactory.Closed -= this.ChannelFactory_Closed;
                        this.ChannelFactory.Faulted -= this.ChannelFactory_Faulted;
                        // Close may take 250 milliseconds; a timeout or any other error falls
                        // through to Abort.
                        this.ChannelFactory.Close(TimeSpan.FromMilliseconds(250));
                    }
                    catch
                    {
                        this.ChannelFactory.Abort();
                    }
                }

                // After a null is stored, a later Channel read fails inside its try and is logged.
                this.channelFactory = value;
                if (this.ChannelFactory != null)
                {
                    this.ChannelFactory.Closed += this.ChannelFactory_Closed;
                    this.ChannelFactory.Faulted += this.ChannelFactory_Faulted;
                }
            }
        }

        [SuppressMessage("Microsoft.Naming", "CA1708:IdentifiersShouldDifferByMorethanCase")]
        protected PropertyBagWCFClient PropertyBagWCFClient
        {
            get
            {
                return this.propertyBagWCFClient;
            }
        }
        #endregion Protected Properties
    }
}
