/*
 * Base for the serving end of a data stream. It starts the given server connection and, when a
 * client connects, creates a BinaryWriter over the connection stream for subclasses to write
 * through. The Connected event fires whenever the connection flag is set, both on connect and when
 * Dispose clears it. LockObject serializes connecting with disposing, and Status reports
 * Disconnected until a client has connected.
 */
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication;
using System;
using System.IO;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common
{
    public abstract class SaturnServerProxyBase : IDisposable
    {
        private bool disposed;
        private bool isConnected;

        protected SaturnServerProxyBase(IServerConnection serverConnection)
        {
            this.ServerConnection = serverConnection ?? throw new ArgumentNullException(nameof(serverConnection));
            // Subscribed before Start, so a client that connects at once is not missed.
            this.ServerConnection.Connected += this.ServerConnection_Connected;
            ServerConnection.Start();
        }

        protected virtual void Dispose(bool disposing)
        {
            lock (this.LockObject)
            {
                if (this.disposed)
                {
                    return;
                }

                // Set first and inside the lock, so a Connected callback racing with Dispose sees
                // it and creates no writer.
                this.disposed = true;

                // Stop runs whether or not a client has connected; the writer exists only once
                // one has.
                if (disposing)
                {
                    try
                    {
                        this.ServerConnection.Connected -= ServerConnection_Connected;
                        this.ServerConnection?.Stop();
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error stopping server connection.", ex);
                    }

                    try
                    {
                        this.Writer?.Dispose();
                    }
                    catch (ObjectDisposedException)
                    {
                        // We're done
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error disposing writer.", ex);
                    }
                }

                // Clearing the flag raises Connected again, inside the lock, with IsConnected now
                // false.
                if (this.IsConnected)
                {
                    this.IsConnected = false;
                }
            }
        }

        public void Flush()
        {
            // Does nothing before a client has connected.
            this.Writer?.Flush();
        }

        public event EventHandler<EventArgs> Connected;

        protected object LockObject { get; } = new object();
        protected abstract ILog Log { get; }

        internal void ServerConnection_Connected(object sender, EventArgs e)
        {
            this.Log.Info($"Connection with the server established for client: {this.ServerConnection.ConnectionInfo.ClientId}");

            lock (this.LockObject)
            {
                if (!this.disposed)
                {
                    this.Writer = new BinaryWriter(this.ServerConnection.CommunicationStream);
                    // This raises Connected while LockObject is held, so a handler that waits on
                    // another thread taking the lock would block.
                    this.IsConnected = true;
                }
            }
        }

        protected bool IsConnected
        {
            get { return this.isConnected; }
            private set
            {
                isConnected = value;
                // Notify listeners
                this.Connected?.Invoke(this, EventArgs.Empty);
            }
        }

        protected BinaryWriter Writer { get; private set; }

        protected IServerConnection ServerConnection { get; }

        public ConnectionStatus Status
        {
            get
            {
                if (!this.IsConnected)
                {
                    return ConnectionStatus.Disconnected;
                }

                return ServerConnection.Status;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
