/*
 * Exposes the FSD capability entries held on a server property bag, keyed by FsdPropertyId, by
 * passing that bag to the shared CapabilityBagBase, which does all fetching and lookup. Disposal
 * is also handed to the base class.
 */
using System.Runtime.Serialization;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Fsd;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd;

[DataContract(Name = "FsdCapabilityCache", Namespace = "http://vendor.example/acquisition/saturn/fsd/capabilitycache")]
public class FsdCapabilityCache : CapabilityBagBase<FsdPropertyId>, IFsdCapabilityCache
{
    #region Public Constructors

    public FsdCapabilityCache(IPropertyBag server)
        : base(server)
    {
    }

    #endregion Public Constructors

    #region Protected Methods

    /// <summary>
    /// Override for proper garbage collection of unmanaged resources.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
        // Nothing extra is released here; the base class disposes whatever it holds.
        base.Dispose(disposing);
    }

    #endregion Protected Methods
}
