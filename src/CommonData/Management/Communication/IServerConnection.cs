using System;
using System.IO;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    /// <summary>
    /// The server end of a data connection: it listens for one client at a time.
    /// </summary>
    public interface IServerConnection
    {
        /// <summary>
        /// Raised when a client has connected, before it can ping.
        /// </summary>
        event EventHandler Connected;

        /// <summary>
        /// Where clients reach it, known once it was started.
        /// </summary>
        ConnectionInfo ConnectionInfo { get; }

        Stream CommunicationStream { get; }

        ConnectionStatus Status { get; }

        void Start();

        void Stop();
    }
}
