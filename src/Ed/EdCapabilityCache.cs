/*
 * Wraps a server property bag as a capability bag keyed by EdPropertyId and exposes it as
 * IEdCapabilityCache; all of the behavior comes from the base class.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

using JetBrains.Annotations;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed
{
    /// <summary>
    /// Ed Capability Cache Implementation
    /// </summary>
    [DataContract(
        Namespace = "http://vendor.example/acquisition/saturn/ed/capabilitycache",
        Name = "EdCapabilityCache")]
    public class EdCapabilityCache : CapabilityBagBase<EdPropertyId>, IEdCapabilityCache
    {
        /// <summary>
        /// The server bag is passed straight to the base class, and this type adds no state of its
        /// own.
        /// </summary>
        public EdCapabilityCache([NotNull] IPropertyBag server)
            : base(server)
        {
        }

        /// <summary>
        /// Protected implementation of Dispose pattern.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected override void Dispose(bool disposing)
        {
            // This override only defers to the base class, so disposal releases exactly what the
            // base class releases.
            base.Dispose(disposing);
        }
    }
}
