using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NORVOLOR.Mustang.Acquisition.StandIn.Core;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests
{
    /// <summary>
    /// The stand-in server, hosted in this process on a free loopback port for all tests. Clients
    /// are not disposed: closing a duplex session waits out its timeout on Mono.
    /// </summary>
    public static class StandIn
    {
        private static readonly Lazy<StandInServer> Instance = new Lazy<StandInServer>(() =>
        {
            // On Mono each open WCF session holds a pool thread, and the tests keep theirs open.
            // Mono's pool takes this minimum only while it is not saturated (Mono.runsettings).
            ThreadPool.SetMinThreads(200, 200);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = new StandInServer(port);
            server.Start();
            return server;
        });

        public static StandInServer Server => Instance.Value;

        public static Uri AddressOf<TContract>() => Server.AddressOf<TContract>();

        public static TNode Node<TNode>()
            where TNode : Node => Server.Node<TNode>();
    }
}
