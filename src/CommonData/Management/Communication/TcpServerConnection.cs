/*
 * Server end of the TCP data link, serving clients one at a time on a background thread. Start
 * binds the listener and writes the port actually bound back into the shared ConnectionInfo, so
 * callers can read the real address. It then starts Serve, which accepts a client, reads its id,
 * publishes client, stream and status under syncObject, raises Connected and answers pings until
 * the client leaves. Stop, under the same lock, sets Disconnected and closes listener and client,
 * so a blocking accept or read throws and the thread ends.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    /// <summary>
    /// The server end of a TCP data connection. It serves one client at a time: it reads the
    /// client's id, raises Connected, then answers the client's pings until the client leaves, and
    /// then waits for the next client. Port 0 in the address (Mono reads it as -1) takes a free port.
    /// </summary>
    internal sealed class TcpServerConnection : IServerConnection
    {
        private readonly object syncObject = new object();
        private TcpListener listener;
        private TcpClient client;

        public TcpServerConnection(ConnectionInfo connectionInfo)
        {
            this.ConnectionInfo = connectionInfo;
        }

        public event EventHandler Connected;

        public ConnectionInfo ConnectionInfo { get; }

        public Stream CommunicationStream { get; private set; }

        public ConnectionStatus Status { get; private set; }

        public void Start()
        {
            var uri = this.ConnectionInfo.Uri;
            // Math.Max turns a negative port into 0, which lets the system pick a free port. For
            // example, -1 becomes 0, and the port actually bound is read back on the next lines.
            this.listener = new TcpListener(TcpConnection.Resolve(uri.Host), Math.Max(uri.Port, 0));
            this.listener.Start();
            var port = ((IPEndPoint)this.listener.LocalEndpoint).Port;
            this.ConnectionInfo.Uri = new UriBuilder(uri) { Port = port }.Uri;
            this.Status = ConnectionStatus.Listening;
            new Thread(this.Serve) { IsBackground = true, Name = "Data connection " + port }.Start();
        }

        public void Stop()
        {
            lock (this.syncObject)
            {
                this.Status = ConnectionStatus.Disconnected;
                this.listener?.Stop();
                this.client?.Close();
            }
        }

        private void Serve()
        {
            try
            {
                // Status is checked only between clients. A Stop during a session ends it through
                // the closed socket instead.
                while (this.Status != ConnectionStatus.Disconnected)
                {
                    var accepted = this.listener.AcceptTcpClient();
                    accepted.NoDelay = true;
                    var stream = accepted.GetStream();
                    // The id is read before the status changes, so a client that connects but
                    // never sends its id leaves the status at Listening and blocks the loop.
                    this.ConnectionInfo.ClientId = TcpConnection.ReadClientId(stream);
                    lock (this.syncObject)
                    {
                        this.client = accepted;
                        this.CommunicationStream = stream;
                        this.Status = ConnectionStatus.Connected;
                    }

                    this.Connected?.Invoke(this, EventArgs.Empty);
                    this.AnswerPings(stream);
                    lock (this.syncObject)
                    {
                        accepted.Close();
                        // This check keeps a Disconnected status set by Stop from being turned
                        // back into Listening.
                        if (this.Status == ConnectionStatus.Connected)
                        {
                            this.Status = ConnectionStatus.Listening;
                        }
                    }
                }
            }
            catch (Exception exception) when (exception is SocketException || exception is IOException || exception is ObjectDisposedException || exception is InvalidOperationException)
            {
                // The listener was stopped.
            }
        }

        private void AnswerPings(Stream stream)
        {
            try
            {
                int received;
                // ReadByte returns -1 once the client closes its end, which ends the loop. Any
                // byte other than the ping byte is ignored.
                while ((received = stream.ReadByte()) >= 0)
                {
                    if (received == TcpConnection.PingByte)
                    {
                        stream.WriteByte(TcpConnection.PongByte);
                    }
                }
            }
            catch (Exception exception) when (exception is IOException || exception is ObjectDisposedException)
            {
                // The client left.
            }
        }
    }
}
