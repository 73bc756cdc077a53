// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.ServiceModel;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using NORVOLOR.Mustang.Acquisition.CommonData.Management.Communication;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;

namespace NORVOLOR.Mustang.Acquisition.StandIn.Core
{
    /// <summary>
    /// Base of every stand-in service: one instance per client session, serving the property bag
    /// of its node. The session is entered at its first call and receives the bag's changes from
    /// then on until its channel closes. StandInServer hosts each concrete subclass at the name of
    /// the service contract it implements.
    /// </summary>
    public abstract class PropertyBagService<TNode> : IPropertyBagContractWCF
        where TNode : Node
    {
        protected PropertyBagService()
        {
            var context = OperationContext.Current;
            this.Node = (TNode)((StandInServiceHost)context.Host).Node;
            this.Callback = context.GetCallbackChannel<IPropertyBagCallbackContractWCF>();
            this.Node.AddSession(this.Callback);
            context.Channel.Closed += (sender, e) => this.Node.RemoveSession(this.Callback);
            context.Channel.Faulted += (sender, e) => this.Node.RemoveSession(this.Callback);
        }

        protected TNode Node { get; }

        /// <summary>
        /// The callback channel of this session; it implements the contract's callback contract.
        /// </summary>
        protected object Callback { get; }

        public PropertyObjectInfo[] GetPropertyObjectInformation() => this.Node.Bag.Information;

        public byte[] GetPropertyValue(PropertyPath path)
        {
            return this.Node.Bag.TryGet(path, out var value) ? PropertyValueSerializer.Serialize(value) : null;
        }

        public ValidationResults SetPropertyValue(PropertyPath path, byte[] value)
        {
            return this.Node.Bag.Write(path, PropertyValueSerializer.Deserialize(value));
        }

        public bool ExecutePropertyObject(PropertyPath path, byte[] parameter)
        {
            return this.Node.Bag.Execute(path, PropertyValueSerializer.Deserialize(parameter));
        }

        public ValidationResults SetPropertyWriteCollection(PropertyObjectIdValuePair[] items, string caller, Guid transactionId)
        {
            return this.Node.Bag.WriteAll(items ?? new PropertyObjectIdValuePair[0]);
        }

        /// <summary>
        /// A new listening data connection on a free port of this machine.
        /// </summary>
        protected static IServerConnection NewDataConnection(string clientId)
        {
            var info = ConnectionFactory.ConnectionInfoObject(new Uri("tcp://localhost:0/"), InstanceBehaviour.NewInstance, clientId);
            return ConnectionFactory.ConnectionObject<IServerConnection>(info);
        }
    }
}
