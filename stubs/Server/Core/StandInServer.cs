// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace NORVOLOR.Mustang.Acquisition.StandIn.Core
{
    /// <summary>
    /// Hosts every stand-in service of this assembly, each at net.tcp://localhost:PORT/ followed
    /// by the name of its service contract, with one node per service. Mono's net.tcp listeners
    /// cannot share a port, so the services, in the order of their names, take PORT, PORT+1, ...
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        private readonly List<StandInServiceHost> hosts = new List<StandInServiceHost>();
        private readonly Dictionary<Type, Node> nodes = new Dictionary<Type, Node>();
        private readonly Dictionary<Type, Uri> addresses = new Dictionary<Type, Uri>();

        public StandInServer(int port)
        {
            this.BaseAddress = new Uri($"net.tcp://localhost:{port}/");
        }

        public Uri BaseAddress { get; }

        public IEnumerable<Uri> Addresses => this.addresses.Values;

        public IEnumerable<Node> Nodes => this.nodes.Values;

        public void Start()
        {
            var services = typeof(StandInServer).Assembly.GetTypes().Where(t => !t.IsAbstract && NodeTypeOf(t) != null).OrderBy(t => t.FullName).ToList();
            foreach (var service in services)
            {
                this.nodes[NodeTypeOf(service)] = (Node)Activator.CreateInstance(NodeTypeOf(service));
                this.nodes[NodeTypeOf(service)].Server = this;
            }

            foreach (var service in services)
            {
                var contract = ContractOf(service);
                var port = new UriBuilder(this.BaseAddress) { Port = this.BaseAddress.Port + this.hosts.Count }.Uri;
                var address = new Uri(port, ContractDescription.GetContract(contract).Name);
                var host = new StandInServiceHost(service, this.nodes[NodeTypeOf(service)]);
                host.AddServiceEndpoint(contract, Binding(), address);
                var behavior = host.Description.Behaviors.Find<ServiceBehaviorAttribute>();
                behavior.InstanceContextMode = InstanceContextMode.PerSession;
                behavior.ConcurrencyMode = ConcurrencyMode.Multiple;
                behavior.IncludeExceptionDetailInFaults = true;
                host.Open();
                this.hosts.Add(host);
                this.addresses[contract] = address;
            }
        }

        /// <summary>
        /// Where the service of the contract is reached.
        /// </summary>
        public Uri AddressOf<TContract>() => this.addresses[typeof(TContract)];

        /// <summary>
        /// The node that a service of this server runs on.
        /// </summary>
        public TNode Node<TNode>()
            where TNode : Node => (TNode)this.nodes[typeof(TNode)];

        public void Dispose()
        {
            foreach (var host in this.hosts)
            {
                host.Abort();
            }
        }

        private static System.ServiceModel.Channels.Binding Binding()
        {
            const int maximumSize = 10485760;
            return new NetTcpBinding(SecurityMode.None)
            {
                MaxReceivedMessageSize = maximumSize,
                ReaderQuotas = { MaxArrayLength = maximumSize },
                ReceiveTimeout = TimeSpan.FromDays(1),
            };
        }

        private static Type NodeTypeOf(Type service)
        {
            for (var type = service; type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(PropertyBagService<>))
                {
                    return type.GetGenericArguments()[0];
                }
            }

            return null;
        }

        /// <summary>
        /// The most derived service contract that the service implements.
        /// </summary>
        private static Type ContractOf(Type service)
        {
            var contracts = service.GetInterfaces().Where(i => i.IsDefined(typeof(ServiceContractAttribute), false)).ToList();
            return contracts.Single(c => !contracts.Any(other => other != c && c.IsAssignableFrom(other)));
        }
    }
}
