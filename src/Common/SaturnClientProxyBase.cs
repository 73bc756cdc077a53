/*
 * Base for the data side of a client. It gets the server's data connection from the control
 * client, connects, checks the link with a ping, and tells the control client which serializer
 * version is in use. It then starts a long-running task that reads framed messages. Each message
 * is a serializer-read header followed by PayloadLength bytes handed to the subclass's
 * ReceiveData. Failures surface as ConnectionFaulted. A proxy connects once, and a second connect
 * throws.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common.DataSerializer;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common
{
    public abstract class SaturnClientProxyBase<TSerializer> : IDisposable
        where TSerializer : ISerializer
    {
        #region Private Fields

        /// <summary>
        /// Non-null once a connect has begun, and it is what makes a second connect throw.
        /// </summary>
        private ISaturnAcquisitionControlClient controlClient;
        private ConnectionInfo connectionInfo;
        private IClientConnection client;
        private TSerializer serializer;
        /// <summary>
        /// Created only when the receive loop is about to start, so it stays null if the ping
        /// fails.
        /// </summary>
        private CancellationTokenSource receiveDataCts;
        private bool disposed;

        #endregion

        #region Public Events

        public event EventHandler ConnectionFaulted;

        #endregion

        #region Public Methods

        /// <summary>
        /// Follows the same path as Connect with an injected connection, and returns the receive
        /// task so a caller can await the loop ending.
        /// </summary>
        public Task UnitTestConnect(ISaturnAcquisitionControlClient controlClient, IClientConnection clientConnection)
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(SaturnClientProxyBase<TSerializer>));
            }

            if (this.controlClient != null)
            {
                throw new InvalidOperationException("Client proxy already connected.");
            }

            this.controlClient = controlClient ?? throw new ArgumentNullException(nameof(controlClient));
            this.client = clientConnection ?? throw new ArgumentNullException(nameof(clientConnection));
            this.connectionInfo = clientConnection.ConnectionInfo;

            // Initiate connection and controlClient
            return ConnectImpl();
        }

        /// <summary>
        /// Asks the control client for the data connection URI and builds the connection itself;
        /// the receive task is started but not returned.
        /// </summary>
        public void Connect(ISaturnAcquisitionControlClient controlClient, string clientId)
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(SaturnClientProxyBase<TSerializer>));
            }

            if (this.controlClient != null)
            {
                throw new InvalidOperationException("Client proxy already connected.");
            }

            this.controlClient = controlClient ?? throw new ArgumentNullException(nameof(controlClient));

            // Fetch the Control Connection URI from the Server.
            var serverPath = this.controlClient.FetchServerConnectionUri();

            // Update Client ConnectionInfo to fetched Control Connection URI.
            this.connectionInfo = ConnectionFactory.ConnectionInfoObject(serverPath, InstanceBehaviour.NewInstance, string.Format("{0}, {1}", clientId, serverPath));
            // A fresh connection object per proxy, as InstanceBehaviour.NewInstance requests,
            // described by the client id and server path.
            this.client = ConnectionFactory.ConnectionObject<IClientConnection>(this.connectionInfo);

            // Connect to control connection
            ConnectImpl();
        }

        /// <summary>
        /// Connects the client and starts the task that receives data.
        /// </summary>
        private Task ConnectImpl()
        {
            // Connect to server
            this.client.Connect();
            this.controlClient.ListenForPing();

            // Verify, the client can reach the server.
            if (!this.client.Ping())
            {
                // On a failed ping nothing further is set up: no serializer, no token source and
                // no loop, and the returned task is already complete.
                this.ConnectionFaulted?.Invoke(this, EventArgs.Empty);
                return Task.CompletedTask;
            }

            // Attach and initialise the serializer
            this.serializer = this.SerializerInstance();
            // The control client learns the serializer version before any data is read, so both
            // ends frame messages the same way.
            this.controlClient.InitializeSerializer(this.serializer.SerializerVersion);

            this.Log.Notice($"Created proxy client: {this.connectionInfo.Uri?.ToString()}");

            // StartNew skips the task if this token is cancelled before it begins; after that, the
            // loop polls it. LongRunning gives the blocking reads their own thread.
            this.receiveDataCts = new CancellationTokenSource();

            // Start task to recieve data
            return Task.Factory.StartNew(ReceiveDataLoop, this.receiveDataCts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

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
                // Cancelling before Disconnect matters. The disconnect makes the blocked read
                // throw, and the loop reports a fault only if cancellation was not yet requested.
                if (this.receiveDataCts != null)
                {
                    try
                    {
                        this.receiveDataCts.Cancel();
                    }
                    catch (Exception e)
                    {
                        this.Log.Error("Error cancelling task.", e);
                    }

                    this.receiveDataCts.Dispose();
                }

                if (this.client != null)
                {
                    try
                    {
                        this.client.Disconnect();
                    }
                    catch (Exception e)
                    {
                        this.Log.Error("Error disconnecting.", e);
                    }

                    this.client.Dispose();
                }
            }

            this.disposed = true;
        }

        #endregion

        #region Protected Properties

        protected abstract ILog Log { get; }

        protected abstract TSerializer SerializerInstance();
        /// <summary>
        /// Called on the receive thread with exactly PayloadLength bytes of one message.
        /// </summary>
        protected abstract void ReceiveData(byte[] packedData, TSerializer serializer);

        #endregion

        #region Private Methods

        /// <summary>
        /// Loop that receives data from the server and passes each payload on for processing.
        /// </summary>
        protected void ReceiveDataLoop()
        {
            try
            {
                // Disposing the reader when the loop ends also disposes the connection's stream.
                using (var reader = new BinaryReader(this.client.CommunicationStream))
                {
                    var cancellationToken = this.receiveDataCts.Token;
                    var localSerializer = this.serializer;

                    // Cancellation is seen only between messages; a read in progress ends when the
                    // stream closes or fails.
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        // Read header
                        var inboundHeader = localSerializer.ReadData(reader);

                        // Messages with zero or negative length are consumed as header only,
                        // without a ReceiveData call.
                        if (inboundHeader.PayloadLength > 0)
                        {
                            // Read payload
                            var bytes = ReadPayload(reader, inboundHeader.PayloadLength);
                            // A short array means the stream ended early; throwing lets the catch
                            // below report the fault.
                            if (bytes.Length != inboundHeader.PayloadLength)
                            {
                                throw new EndOfStreamException($"Serializer stream terminated prematurely. Expected: {inboundHeader.PayloadLength} Received: {bytes.Length}");
                            }

                            // Process payload
                            ReceiveData(bytes, localSerializer);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors after cancellation come from Dispose closing the connection and are
                // dropped without logging.
                if (!this.receiveDataCts.IsCancellationRequested)
                {
                    this.Log.Error("Error receiving data.", ex);
                    this.ConnectionFaulted?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Reads up to the given number of payload bytes, growing the buffer only as data arrives.
        /// </summary>
        private static byte[] ReadPayload(BinaryReader reader, int length)
        {
            // Payloads up to 81920 bytes are read in one call. Larger ones are gathered in
            // 81920-byte chunks, so a large header length allocates nothing up front; 200,000
            // bytes are requested as 81920, 81920 and 36160.
            const int chunkSize = 81920;
            if (length <= chunkSize)
            {
                return reader.ReadBytes(length);
            }

            using (var buffer = new MemoryStream())
            {
                var chunk = new byte[chunkSize];
                var remaining = length;
                while (remaining > 0)
                {
                    var read = reader.Read(chunk, 0, Math.Min(chunkSize, remaining));
                    // Read returns 0 only at end of stream; the shorter array then goes back to
                    // the caller, which rejects it.
                    if (read == 0)
                    {
                        break;
                    }

                    buffer.Write(chunk, 0, read);
                    remaining -= read;
                }

                return buffer.ToArray();
            }
        }

        #endregion
    }
}
