using System;
using System.IO;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    /// <summary>
    /// The client end of a data connection.
    /// </summary>
    public interface IClientConnection : IDisposable
    {
        ConnectionInfo ConnectionInfo { get; }

        /// <summary>
        /// The stream of the connection, once connected.
        /// </summary>
        Stream CommunicationStream { get; }

        /// <summary>
        /// Connects to the server and sends it the client's id.
        /// </summary>
        void Connect();

        /// <summary>
        /// Checks that the server answers; the exchange leaves nothing in the stream.
        /// </summary>
        bool Ping();

        void Disconnect();
    }
}
