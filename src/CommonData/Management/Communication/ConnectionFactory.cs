using System;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    /// <summary>
    /// Makes the data connections: TCP on the host and port of a "tcp" address.
    /// </summary>
    public static class ConnectionFactory
    {
        public static ConnectionInfo ConnectionInfoObject(Uri uri, InstanceBehaviour instanceBehaviour, string clientId)
        {
            return new ConnectionInfo(uri, instanceBehaviour, clientId);
        }

        /// <summary>
        /// Gives a new client or server connection, as <typeparamref name="T"/> asks.
        /// </summary>
        public static T ConnectionObject<T>(ConnectionInfo connectionInfo)
            where T : class
        {
            if (connectionInfo?.Uri == null || connectionInfo.Uri.Scheme != TcpConnection.Scheme)
            {
                throw new NotSupportedException($"Unsupported data connection address: {connectionInfo?.Uri}.");
            }

            if (typeof(T) == typeof(IClientConnection))
            {
                return new TcpClientConnection(connectionInfo) as T;
            }

            if (typeof(T) == typeof(IServerConnection))
            {
                return new TcpServerConnection(connectionInfo) as T;
            }

            throw new NotSupportedException($"Unsupported connection type: {typeof(T)}.");
        }
    }
}
