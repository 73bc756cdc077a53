// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.Collections.Generic;
using System.Linq;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn;

namespace NORVOLOR.Mustang.Acquisition.StandIn.Core
{
    /// <summary>
    /// The state of one simulated server node, shared by all its client sessions: its property
    /// bag, and the sessions, to which it sends every change of the bag.
    /// </summary>
    public abstract class Node
    {
        // A string in a WCF message must stay under 8192 characters on Mono.
        private const int MaximumEventLength = 7000;
        private readonly List<object> sessions = new List<object>();

        protected Node()
        {
            this.Bag.Changed += this.SendChanges;
        }

        public PropertyStore Bag { get; } = new PropertyStore();

        /// <summary>
        /// The server that hosts the node.
        /// </summary>
        public StandInServer Server { get; internal set; }

        /// <summary>
        /// The callback channels of the open sessions.
        /// </summary>
        public IReadOnlyList<object> Sessions
        {
            get
            {
                lock (this.sessions)
                {
                    return this.sessions.ToList();
                }
            }
        }

        /// <summary>
        /// Calls every open session's callback channel; a session that fails is dropped.
        /// </summary>
        public void Notify<TNotify>(Action<TNotify> notice)
        {
            foreach (var session in this.Sessions.OfType<TNotify>())
            {
                try
                {
                    notice(session);
                }
                catch (Exception)
                {
                    this.RemoveSession(session);
                }
            }
        }

        /// <summary>
        /// Tells every open session that the server drops it, and forgets them.
        /// </summary>
        public void DisconnectSessions()
        {
            this.Notify<ISaturnServerNotify>(session => session.Disconnected());
            lock (this.sessions)
            {
                this.sessions.Clear();
            }
        }

        internal void AddSession(object callbackChannel)
        {
            lock (this.sessions)
            {
                this.sessions.Add(callbackChannel);
            }
        }

        internal void RemoveSession(object callbackChannel)
        {
            lock (this.sessions)
            {
                this.sessions.Remove(callbackChannel);
            }
        }

        private void SendChanges(IReadOnlyList<PropertyObjectIdValuePair> changes)
        {
            foreach (var batch in Batches(changes))
            {
                this.Notify<IPropertyBagCallbackContractWCF>(session => session.PropertyBagEvent(batch));
            }
        }

        private static IEnumerable<string> Batches(IReadOnlyList<PropertyObjectIdValuePair> changes)
        {
            var batch = new List<PropertyObjectIdValuePair>();
            string text = null;
            foreach (var change in changes)
            {
                batch.Add(change);
                var longer = PropertyValueSerializer.SerializeEvents(batch);
                if (longer.Length > MaximumEventLength && batch.Count > 1)
                {
                    yield return text;
                    batch.RemoveRange(0, batch.Count - 1);
                    longer = PropertyValueSerializer.SerializeEvents(batch);
                }

                text = longer;
            }

            if (text != null)
            {
                yield return text;
            }
        }
    }
}
