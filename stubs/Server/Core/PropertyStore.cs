// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;

namespace NORVOLOR.Mustang.Acquisition.StandIn.Core
{
    /// <summary>
    /// The property tree of one simulated node. A value keeps the type it was declared with: a
    /// write converts to it, or is refused. Capabilities are enforced on client writes, and so is
    /// the node's own rule where it sets one. Every change is announced with Changed, in order.
    /// </summary>
    public sealed class PropertyStore
    {
        private readonly object syncObject = new object();
        private readonly Dictionary<PropertyPath, Entry> entries = new Dictionary<PropertyPath, Entry>();
        private readonly List<PropertyPath> order = new List<PropertyPath>();

        /// <summary>
        /// Raised after values changed, with the changes of one step (a write, a write collection).
        /// </summary>
        public event Action<IReadOnlyList<PropertyObjectIdValuePair>> Changed;

        /// <summary>
        /// Raised after a client wrote values, so the node can act on them.
        /// </summary>
        public event Action<IReadOnlyList<PropertyObjectIdValuePair>> Written;

        /// <summary>
        /// The node's own check of a client's write: the reason it refuses the value, or null.
        /// </summary>
        public Func<PropertyPath, object, string> Rule { get; set; }

        /// <summary>
        /// Declares a value. Its type is the type of the value, or <paramref name="type"/>.
        /// </summary>
        public void Add(PropertyPath path, object value, ICapability capability = null, string units = "", Type type = null, string displayName = null, string formatString = null)
        {
            type = type ?? value?.GetType() ?? typeof(object);
            this.AddEntry(new Entry
            {
                Info = new PropertyObjectInfo
                {
                    FullPath = path,
                    DisplayName = displayName ?? path.ToString().Split('/').Last(),
                    Units = units,
                    FormatString = formatString ?? string.Empty,
                    ObjectDataType = type.FullName,
                    RetrivalType = PropertyObjectStorageType.Value,
                    Capability = capability,
                },
                Type = type,
                Value = value,
            });
        }

        /// <summary>
        /// Declares a node that holds other objects.
        /// </summary>
        public void AddNode(PropertyPath path, string displayName = null)
        {
            this.AddEntry(new Entry
            {
                Info = new PropertyObjectInfo { FullPath = path, DisplayName = displayName ?? path, Units = string.Empty, FormatString = string.Empty, ObjectDataType = typeof(object).FullName, RetrivalType = PropertyObjectStorageType.Set },
                Type = typeof(object),
            });
        }

        /// <summary>
        /// Declares a command that a client executes with an optional parameter.
        /// </summary>
        public void AddCommand(PropertyPath path, Action<object> execute)
        {
            this.AddEntry(new Entry
            {
                Info = new PropertyObjectInfo { FullPath = path, DisplayName = path.ToString().Split('/').Last(), Units = string.Empty, FormatString = string.Empty, ObjectDataType = typeof(object).FullName, RetrivalType = PropertyObjectStorageType.Command },
                Type = typeof(object),
                Execute = execute,
            });
        }

        /// <summary>
        /// Removes the object and everything below it.
        /// </summary>
        public void Remove(PropertyPath path)
        {
            lock (this.syncObject)
            {
                foreach (var key in this.order.Where(p => p == path || p.ToString().StartsWith(path + "/", StringComparison.Ordinal)).ToList())
                {
                    this.entries.Remove(key);
                    this.order.Remove(key);
                }
            }
        }

        public bool Contains(PropertyPath path)
        {
            lock (this.syncObject)
            {
                return this.entries.ContainsKey(path);
            }
        }

        public PropertyObjectInfo[] Information
        {
            get
            {
                lock (this.syncObject)
                {
                    return this.order.Select(p => this.entries[p].Info).ToArray();
                }
            }
        }

        public T Get<T>(PropertyPath path)
        {
            return (T)this.Get(path);
        }

        /// <exception cref="KeyNotFoundException">When there is no such object.</exception>
        public object Get(PropertyPath path)
        {
            lock (this.syncObject)
            {
                return this.Find(path).Value;
            }
        }

        public bool TryGet(PropertyPath path, out object value)
        {
            lock (this.syncObject)
            {
                var found = this.entries.TryGetValue(path, out var entry);
                value = entry?.Value;
                return found;
            }
        }

        /// <summary>
        /// The node's own change of a value: no check, but announced like any other.
        /// </summary>
        public void Set(PropertyPath path, object value)
        {
            this.SetAll(new[] { new PropertyObjectIdValuePair(path, value) });
        }

        /// <summary>
        /// The node's own change of several values in one step.
        /// </summary>
        public void SetAll(IEnumerable<PropertyObjectIdValuePair> values)
        {
            var changes = new List<PropertyObjectIdValuePair>();
            lock (this.syncObject)
            {
                foreach (var pair in values)
                {
                    var entry = this.Find(pair.Path);
                    entry.Value = Convert(pair.Value, entry.Type);
                    changes.Add(new PropertyObjectIdValuePair(pair.Path, entry.Value));
                }
            }

            this.Changed?.Invoke(changes);
        }

        /// <summary>
        /// A client's write: null when there is no such object, else empty results when written,
        /// the reasons when refused.
        /// </summary>
        public ValidationResults Write(PropertyPath path, object value)
        {
            lock (this.syncObject)
            {
                if (!this.entries.ContainsKey(path))
                {
                    return null;
                }
            }

            return this.WriteAll(new[] { new PropertyObjectIdValuePair(path, value) });
        }

        /// <summary>
        /// A client's write of several values: all of them, or with the reasons none.
        /// </summary>
        public ValidationResults WriteAll(IReadOnlyList<PropertyObjectIdValuePair> values)
        {
            var results = new ValidationResults();
            var converted = new List<PropertyObjectIdValuePair>();
            lock (this.syncObject)
            {
                foreach (var pair in values)
                {
                    var reason = this.Check(pair.Path, pair.Value, out var value);
                    if (reason != null)
                    {
                        results.Add(new ValidationResult(reason, pair.Path));
                    }
                    else
                    {
                        converted.Add(new PropertyObjectIdValuePair(pair.Path, value));
                    }
                }
            }

            if (results.IsValid)
            {
                this.SetAll(converted);
                this.Written?.Invoke(converted);
            }

            return results;
        }

        /// <summary>
        /// False when there is no such command.
        /// </summary>
        public bool Execute(PropertyPath path, object parameter)
        {
            Entry entry;
            lock (this.syncObject)
            {
                if (!this.entries.TryGetValue(path, out entry) || entry.Execute == null)
                {
                    return false;
                }
            }

            entry.Execute(parameter);
            return true;
        }

        private void AddEntry(Entry entry)
        {
            lock (this.syncObject)
            {
                if (!this.entries.ContainsKey(entry.Info.FullPath))
                {
                    this.order.Add(entry.Info.FullPath);
                }

                this.entries[entry.Info.FullPath] = entry;
            }
        }

        private Entry Find(PropertyPath path)
        {
            if (!this.entries.TryGetValue(path, out var entry))
            {
                throw new KeyNotFoundException($"No object {path}.");
            }

            return entry;
        }

        private string Check(PropertyPath path, object written, out object value)
        {
            value = null;
            if (!this.entries.TryGetValue(path, out var entry) || entry.Info.RetrivalType != PropertyObjectStorageType.Value)
            {
                return $"{path} is not a value that can be written.";
            }

            try
            {
                value = Convert(written, entry.Type);
            }
            catch (Exception exception) when (exception is InvalidCastException || exception is FormatException || exception is OverflowException || exception is ArgumentException)
            {
                return $"{path} takes a {entry.Type.Name}, not {written ?? "null"}.";
            }

            return CheckCapability(path, value, entry.Info.Capability) ?? this.Rule?.Invoke(path, value);
        }

        private static string CheckCapability(PropertyPath path, object value, ICapability capability)
        {
            var type = capability?.GetType();
            while (type != null && type.IsGenericType && type.GetGenericTypeDefinition() != typeof(CapabilityRange<>))
            {
                type = type.BaseType;
            }

            if (type != null && type.IsGenericType && value != null)
            {
                var min = type.GetProperty("Min").GetValue(capability);
                var max = type.GetProperty("Max").GetValue(capability);
                var typed = Convert(value, type.GetGenericArguments()[0]);
                if (Comparer.Default.Compare(typed, min) < 0 || Comparer.Default.Compare(typed, max) > 0)
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0}: {1} lies outside {2} to {3}.", path, value, min, max);
                }
            }

            if (capability is IEnumerable list && !list.Cast<object>().Contains(value))
            {
                return $"{path}: {value} is not one of the allowed values.";
            }

            return null;
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type == typeof(object) || type.IsInstanceOfType(value))
            {
                return value;
            }

            if (type.IsEnum)
            {
                return value is string name ? Enum.Parse(type, name) : Enum.ToObject(type, value);
            }

            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private sealed class Entry
        {
            public PropertyObjectInfo Info;
            public Type Type;
            public object Value;
            public Action<object> Execute;
        }
    }
}
