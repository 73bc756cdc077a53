using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag
{
    /// <summary>
    /// A concrete implementation of the <see cref="ICapabilityBag{T}"/> interface.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "2", Justification = "Validations done as part of the validation framework.")]
    [DataContract]
    public abstract class CapabilityBagBase<T> : ICapabilityBag<T>, IDisposable
        where T : struct
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
 
        /// <summary>
        /// Initializes a new instance of the <see cref="CapabilityBagBase&lt;T&gt;" /> class.
        /// </summary>
        /// <param name="server">The <see cref="IPropertyBag"/> from where the settable fields should be
        /// bound to. The related interface package is responsible for
        /// instantiating this.</param>
        /// <exception cref="ArgumentNullException">When <paramref name="server"/> is null.</exception>
        protected CapabilityBagBase(IPropertyBag server)
        {
            if (server == null)
            {
                throw new ArgumentNullException(nameof(server), "A non-null value of IPropertyBag is required");
            }

            // Keys are boxed enum values. Boxed enum equality also compares the type, so ids of
            // different enum types never collide even when their numbers match.
            CapabilitiesCache = new Dictionary<Enum, ICapability>();
            Server = server;
        }

        /// <summary>
        /// Gets the server that the settable fields should bind to.
        /// </summary>
        [DataMember]
        public IPropertyBag Server { get; }

        /// <summary>
        /// A list of capabilities that the user is interested in.
        /// </summary>
        [DataMember]
        private T[] capabilitiesOfInterest;

        /// <summary>
        /// List of capabilties.
        /// </summary>
        [DataMember]
        protected Dictionary<Enum, ICapability> CapabilitiesCache { get; }

        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> dispose unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the requested id list is released; the cache and Server are left as they are.
            if (disposing)
            {
                if (capabilitiesOfInterest != null)
                {
                    capabilitiesOfInterest = null;
                }
            }
        }

        /// <summary>
        /// Gets the validator.
        /// </summary>
        /// <typeparam name="TE">The type of the item.</typeparam>
        /// <param name="capability">The supported values.</param>
        /// <returns>The validator</returns>
        private static DomainValidator<TE> GetValidator<TE>(IEnumerable<TE> capability)
        {
            // The final false means a value is valid only when it appears in the supported list.
            return new DomainValidator<TE>(capability, "The requested value is not supported : {0}.", false);
        }

        /// <summary>
        /// Checks if a specific <see cref="ICapability"/> exists, which implements the <see cref="CapabilityList{TE}"/> 
        /// interface. If it does, then the value passed into this method is checked for 
        /// validity.<br />
        /// For <strong>Example</strong>: <br />
        /// Let us assume that the class is: <br />
        /// <code language="C#"><![CDATA[
        /// class CapabilityBag : CapabilityBagBase<CapabilityId>
        /// {
        ///     main()
        ///     {
        ///         CapabilityList<int> capabilityToCheck;
        ///         CheckCapabilityList(CapabilityId.Name1, capabilityToCheck);
        ///     }
        /// } ]]>
        /// </code>
        /// </summary>
        /// <typeparam name="TE">The type of the value.</typeparam>
        /// <param name="item">See <see cref="CapabilityBagBase{T}">CapabilityBagBase&lt;CapabilityId &gt;</see>.</param>
        /// <param name="value">The value to check.</param>
        /// <returns>An <see cref="ValidationResults"/> object, which contains the result of the check.</returns>
        /// <exception cref="ArgumentNullException">When <paramref name="item"/> is null, or <paramref name="value"/> is <c>null</c>.</exception>
        public ValidationResults CheckCapabilityList<TE>(Enum item, TE value)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item), "Must provide a valid Enum before calling CheckCapability.");
            }

            // For value types the boxed value is never null, so this only rejects null references.
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value), "Must provide a valid value before calling CheckCapability.");
            }

            // Without such a capability there is nothing to check the value against.
            if (!(this.CapabilitiesCache.TryGetValue(item, out var capability) && capability is CapabilityList<TE> capabilityList))
            {
                // An empty result counts as valid. An unknown item, or a list whose element type
                // differs from TE (say int against long), passes unchecked.
                return new ValidationResults();
            }

            DomainValidator<TE> validator = GetValidator(capabilityList.AsEnumerable());
            return validator.Validate(value);
        }

        /// <inheritdoc />
        public virtual void FetchCapabilities(params T[] capabilitiesOfInterest)
        {
            FetchCapabilities(string.Empty, capabilitiesOfInterest);
        }

        /// <inheritdoc />
        public virtual void FetchCapabilities(PropertyPath rootPath, params T[] capabilitiesOfInterest)
        {
            // A null request is stored and fetches nothing. Ids already cached are never fetched
            // again, so repeated calls only add entries.
            this.capabilitiesOfInterest = capabilitiesOfInterest;
            if (this.capabilitiesOfInterest != null)
            {
                // The whole tree is fetched once per call and then matched in memory.
                var availableCapabilities = Server.GetAvailableObjectsAndDescendants();
                // Deferred query: the ContainsKey test runs for each id during the foreach below,
                // after earlier ids were added, so a duplicate id in the request is skipped.
                // Materialising the query first would make the second Add throw. A server entry
                // matches either the path under rootPath or the bare id name, and the first match
                // wins. Ids the server does not offer are dropped without notice.
                var availableCapabilitiesOfInterest =
                    from id in this.capabilitiesOfInterest
                    where !CapabilitiesCache.ContainsKey(id as Enum)
                    let path = PropertyPath.Create(rootPath, id)
                    let info = availableCapabilities.Where(i => i.FullPath == path || i.FullPath == id.ToString()).FirstOrDefault()
                    where info != null
                    select new { id, info };

                foreach (var a in availableCapabilitiesOfInterest)
                {
                    CapabilitiesCache.Add(a.id as Enum, a.info.Capability);
                }
            }
        }

        /// <summary>
        /// Gets the capability list created in user code.
        /// </summary>
        /// <param name="item">The <see cref="Enum"/> which identifies the capability 
        /// being queried.</param>
        /// <returns>The <see cref="ICapability"/> object represented by the <i>item</i>;
        /// <c>Null</c> if not found.</returns>
        public ICapability GetCapability(Enum item)
        {
            // A null item throws ArgumentNullException from the dictionary. A missing item logs an
            // error and returns null, so callers must check the result.
            if (CapabilitiesCache.ContainsKey(item))
            {
                return CapabilitiesCache[item];
            }
            else
            {
                Log.Error(FormattableString.Invariant($"Capability for item: {item} was not found."));
                return null;
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
