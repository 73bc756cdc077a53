/*
 * Carries a property bag's reads, writes and executions to a server session and turns the server's
 * change batches back into local events. Every server call goes through Call, which fetches the
 * channel from the provider and holds callLock, so no two calls overlap. Object metadata is
 * fetched on first use through Information and cached under informationLock until ReloadFromServer
 * drops it. Values are fetched on every read and decoded by PropertyValueSerializer, then by
 * ConvertValue. PropertyBagEvent queues change batches; one background thread, started by the
 * first batch, drains them until Dispose completes the queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Logging;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.Protocol.WCF
{
    /// <summary>
    /// The client side of a server session's property bag. It takes the channel from its provider
    /// on every call, since the owner replaces a channel that faulted. Object metadata is read once
    /// and kept until <see cref="ReloadFromServer"/>; values are read from the server each time.
    /// </summary>
    public class PropertyBagWCFClient : IPropertyBag, IDisposable
    {
        private readonly Func<IPropertyBagContractWCF> channelProvider;
        /// <summary>
        /// Information takes this lock before Call takes callLock, and Call never takes it, so the
        /// two locks are always taken in that order.
        /// </summary>
        private readonly object informationLock = new object();
        private readonly object callLock = new object();
        /// <summary>
        /// Null until the first metadata read, and null again after ReloadFromServer.
        /// </summary>
        private PropertyObjectInfo[] information;
        /// <summary>
        /// Batches waiting for the event thread; it is also the lock that keeps Add and
        /// CompleteAdding from overlapping.
        /// </summary>
        private readonly BlockingCollection<string> batches = new BlockingCollection<string>();
        /// <summary>
        /// Set only under the lock on batches, once, by the first batch.
        /// </summary>
        private Thread eventThread;

        public PropertyBagWCFClient(Func<IPropertyBagContractWCF> channelProvider)
        {
            this.channelProvider = channelProvider ?? throw new ArgumentNullException(nameof(channelProvider));
        }

        public event EventHandler<PropertyObjectChangedEventArgs> PropertyChanged;

        private IPropertyBagContractWCF Channel => this.channelProvider();

        /// <summary>
        /// Makes one call on the channel at a time: on Mono, calls made at the same time on one
        /// duplex channel while callbacks arrive on it can get each other's replies.
        /// </summary>
        private TResult Call<TResult>(Func<IPropertyBagContractWCF, TResult> call)
        {
            lock (this.callLock)
            {
                return call(this.Channel);
            }
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for each change of the server's batch, in order, on
        /// this client's event thread: a handler may call the server, and on Mono a call made on
        /// the callback thread waits out its timeout for a reply that only that thread would read.
        /// </summary>
        public void PropertyBagEvent(string newEvents)
        {
            // Under the lock, the IsAddingCompleted check keeps Add from running after Dispose has
            // completed adding, where it would throw; batches that arrive after Dispose are
            // dropped.
            lock (this.batches)
            {
                if (!this.batches.IsAddingCompleted)
                {
                    this.eventThread = this.eventThread ?? this.StartEventThread();
                    this.batches.Add(newEvents);
                }
            }
        }

        /// <summary>
        /// Drops the object metadata, so that it is read again from the server.
        /// </summary>
        public void ReloadFromServer()
        {
            lock (this.informationLock)
            {
                // Only metadata is dropped; the next Contains, FindObjectInformation or
                // GetAvailableObjects call reads it again.
                this.information = null;
            }
        }

        public T GetValue<TId, T>(TId propertyId) => this.GetValue<T>(PropertyPath.Create(propertyId));

        public T GetValue<T>(Enum propertyId) => this.GetValue<T>(PropertyPath.Create(propertyId));

        public T GetValue<T>(PropertyPath path)
        {
            var data = this.Call(c => c.GetPropertyValue(path));
            // Null means the path is unknown; an empty array instead decodes to a null value,
            // which ConvertValue then handles.
            if (data == null)
            {
                throw new KeyNotFoundException($"The property bag has no object {path}.");
            }

            return ConvertValue<T>(PropertyValueSerializer.Deserialize(data));
        }

        public bool TryGetValue<T>(PropertyPath path, out T value)
        {
            value = default(T);
            var data = this.Call(c => c.GetPropertyValue(path));
            if (data == null)
            {
                return false;
            }

            // Only conversion failures of these four types become false; a failed call or any
            // other exception still propagates.
            try
            {
                value = ConvertValue<T>(PropertyValueSerializer.Deserialize(data));
                return true;
            }
            catch (Exception exception) when (exception is InvalidCastException || exception is FormatException || exception is OverflowException || exception is ArgumentException)
            {
                return false;
            }
        }

        public void SetValue<TId, T>(TId propertyId, T value) => this.SetValue(PropertyPath.Create(propertyId), value);

        public void SetValue<T>(PropertyPath path, T value)
        {
            // The value is encoded with its runtime type so the server can rebuild it; null
            // results mean the path is unknown, and invalid results mean the value was refused.
            var results = this.Call(c => c.SetPropertyValue(path, PropertyValueSerializer.Serialize(value)));
            if (results == null)
            {
                throw new KeyNotFoundException($"The property bag has no object {path}.");
            }

            if (!results.IsValid)
            {
                var fault = new ValidationFault(results);
                throw new FaultException<ValidationFault>(fault, fault.ToString());
            }
        }

        public bool Contains(PropertyPath path) => this.FindObjectInformation(path) != null;

        public PropertyObjectInfo FindObjectInformation(PropertyPath path) => this.Information.FirstOrDefault(i => i.FullPath == path);

        /// <summary>
        /// Keeps objects whose path text holds fewer than two slashes: A/B is kept, A/B/C is left
        /// out.
        /// </summary>
        public IEnumerable<PropertyObjectInfo> GetAvailableObjects() => this.Information.Where(i => i.FullPath.ToString().Count(c => c == '/') < 2).ToList();

        /// <summary>
        /// ToList hands out a copy, so a caller who changes the list leaves the cached metadata as
        /// it was.
        /// </summary>
        public IEnumerable<PropertyObjectInfo> GetAvailableObjectsAndDescendants() => this.Information.ToList();

        public void ExecuteObject(PropertyPath path, object parameter = null)
        {
            // A null parameter is sent as an empty array; false from the server means the path is
            // unknown.
            if (!this.Call(c => c.ExecutePropertyObject(path, PropertyValueSerializer.Serialize(parameter))))
            {
                throw new KeyNotFoundException($"The property bag has no object {path}.");
            }
        }

        public void ExecuteObject<TId>(TId propertyId, object parameter) => this.ExecuteObject(PropertyPath.Create(propertyId), parameter);

        public PropertyObjectCollection CreateWriteCollection() => new PropertyObjectCollection();

        public bool SetWriteCollection(PropertyObjectCollection collection, ValidationResults results)
        {
            return this.WriteCollection(collection, results, null, Guid.Empty);
        }

        public Task<bool> SetWriteCollectionAsync(PropertyObjectCollection collection, ValidationResults results, string caller = null, Guid transactionId = default(Guid), CancellationToken cancellationToken = default(CancellationToken))
        {
            // The token can only stop the write before it starts; once the call begins, it runs to
            // the end.
            return Task.Run(() => this.WriteCollection(collection, results, caller, transactionId), cancellationToken);
        }

        public void Dispose()
        {
            // Handlers are removed first, so changes still queued are drained by the thread
            // without being raised.
            this.PropertyChanged = null;
            lock (this.batches)
            {
                // GetConsumingEnumerable then ends once the queue is empty, which ends the event
                // thread.
                this.batches.CompleteAdding();
            }
        }

        private Thread StartEventThread()
        {
            var thread = new Thread(() =>
            {
                // Blocks while the queue is empty; SelectMany splits each batch so that changes
                // are raised one at a time, in arrival order.
                foreach (var change in this.batches.GetConsumingEnumerable().SelectMany(PropertyValueSerializer.DeserializeEvents))
                {
                    LoggingHelpers.WrappedAction(() => this.PropertyChanged?.Invoke(this, new PropertyObjectChangedEventArgs(change.Path, change.Value)));
                }
            }) { IsBackground = true, Name = "Property bag events" };
            thread.Start();
            return thread;
        }

        private PropertyObjectInfo[] Information
        {
            get
            {
                lock (this.informationLock)
                {
                    // The server call runs inside informationLock, so concurrent first readers
                    // make a single call and share its array.
                    return this.information ?? (this.information = this.Call(c => c.GetPropertyObjectInformation()));
                }
            }
        }

        private bool WriteCollection(PropertyObjectCollection collection, ValidationResults results, string caller, Guid transactionId)
        {
            var refusals = this.Call(c => c.SetPropertyWriteCollection(collection.ToArray(), caller, transactionId));
            // Refusals are copied only when results is given; the return value alone tells the
            // outcome otherwise.
            foreach (var refusal in refusals)
            {
                results?.Add(refusal);
            }

            return refusals.IsValid;
        }

        /// <summary>
        /// Converts a value read from the server to the type the caller asks for: numbers to other
        /// number types, enums to and from their names or numbers.
        /// </summary>
        private static T ConvertValue<T>(object value)
        {
            if (value is T typed)
            {
                return typed;
            }

            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (value == null)
            {
                // Null becomes default for reference and nullable types (a null string, a null
                // int?), but for a plain value type such as int it is an error rather than 0.
                if (!typeof(T).IsValueType || target != typeof(T))
                {
                    return default(T);
                }

                throw new InvalidCastException($"A null value cannot be read as {typeof(T)}.");
            }

            if (target.IsEnum)
            {
                // "Ready" read as OperatingState is parsed by name; the number 2 becomes the
                // member whose value is 2.
                return (T)(value is string name ? Enum.Parse(target, name) : Enum.ToObject(target, value));
            }

            if (target == typeof(string))
            {
                // Any non-null value reads as text through the invariant culture, so 1.5 becomes
                // "1.5" whatever the machine's culture.
                return (T)(object)Convert.ToString(value, CultureInfo.InvariantCulture);
            }

            // An enum asked for as a number is first turned into its underlying number:
            // OperatingState.Ready asked for as long becomes int 2, then long 2.
            if (value is Enum)
            {
                value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
            }

            // Conversions check range: long 300 read as byte throws OverflowException, which
            // TryGetValue turns into false.
            return (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
