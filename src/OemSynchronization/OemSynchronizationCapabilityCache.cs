using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSynchronization
{
    /// <summary>
    /// A concrete implementation of the <see cref="IOemSynchronizationCapabilityCache"/> interface,
    /// which also encapsulates the setting of the capabilities of interest.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Base class implements the pattern.")]
    internal class OemSynchronizationCapabilityCache : CapabilityBagBase<OemSynchronizationPropertyId>, IOemSynchronizationCapabilityCache
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OemSynchronizationCapabilityCache" /> class.
        /// </summary>
        /// <param name="server">The <see cref="IPropertyBag"/> from where the capabilities should be
        /// bound from. The related interface package is responsible for
        /// instantiating this.</param>
        /// <exception cref="ArgumentNullException">When <paramref name="server"/> is <c>null</c>.</exception>
        public OemSynchronizationCapabilityCache(IPropertyBag server)
            : base(server)
        {
        }
    }
}
