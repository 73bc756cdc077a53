/*
 * Client end of the TCP data link. Connect resolves the host, preferring IPv4, opens a socket with
 * Nagle's algorithm off, keeps its stream and sends the client id as the first bytes, so Connect
 * must come before Ping. Ping writes one byte and waits up to five seconds for the one-byte
 * answer, then restores an unlimited read timeout. Disconnect and Dispose close the socket.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    /// <summary>
    /// The client end of a TCP data connection.
    /// </summary>
    internal sealed class TcpClientConnection : IClientConnection
    {
        private const int PingTimeoutMilliseconds = 5000;
        private TcpClient client;

        public TcpClientConnection(ConnectionInfo connectionInfo)
        {
            this.ConnectionInfo = connectionInfo;
        }

        public ConnectionInfo ConnectionInfo { get; }

        public Stream CommunicationStream { get; private set; }

        public void Connect()
        {
            var uri = this.ConnectionInfo.Uri;
            this.client = new TcpClient(TcpConnection.Resolve(uri.Host).AddressFamily) { NoDelay = true };
            this.client.Connect(TcpConnection.Resolve(uri.Host), uri.Port);
            this.CommunicationStream = this.client.GetStream();
            TcpConnection.WriteClientId(this.CommunicationStream, this.ConnectionInfo.ClientId);
        }

        public bool Ping()
        {
            try
            {
                this.CommunicationStream.WriteByte(TcpConnection.PingByte);
                this.CommunicationStream.ReadTimeout = PingTimeoutMilliseconds;
                var answer = this.CommunicationStream.ReadByte();
                this.CommunicationStream.ReadTimeout = Timeout.Infinite;
                return answer == TcpConnection.PongByte;
            }
            catch (Exception exception) when (exception is IOException || exception is InvalidOperationException || exception is NullReferenceException)
            {
                // Before Connect the stream is null; Ping reaches this line through the
                // NullReferenceException and returns false.
                return false;
            }
        }

        public void Disconnect()
        {
            this.client?.Close();
        }

        public void Dispose()
        {
            this.Disconnect();
        }
    }
}
