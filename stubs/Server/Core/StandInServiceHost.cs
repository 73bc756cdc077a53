// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.ServiceModel;

namespace NORVOLOR.Mustang.Acquisition.StandIn.Core
{
    /// <summary>
    /// Hosts one stand-in service and carries the node its sessions share.
    /// </summary>
    public sealed class StandInServiceHost : ServiceHost
    {
        public StandInServiceHost(Type serviceType, Node node)
            : base(serviceType)
        {
            this.Node = node;
        }

        public Node Node { get; }
    }
}
