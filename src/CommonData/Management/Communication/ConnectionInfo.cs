using System;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication
{
    /// <summary>
    /// Where a data connection goes and who makes it.
    /// </summary>
    public class ConnectionInfo
    {
        public ConnectionInfo(Uri uri, InstanceBehaviour instanceBehaviour, string clientId)
        {
            this.Uri = uri;
            this.InstanceBehaviour = instanceBehaviour;
            this.ClientId = clientId;
        }

        public Uri Uri { get; internal set; }

        public InstanceBehaviour InstanceBehaviour { get; }

        /// <summary>
        /// The client's id; on the server side, the id the connected client sent.
        /// </summary>
        public string ClientId { get; internal set; }
    }
}
