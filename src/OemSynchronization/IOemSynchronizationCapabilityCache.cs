using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSynchronization
{
    /// <summary>
    /// The capabilities of an OEM synchronization node, by property id.
    /// </summary>
    public interface IOemSynchronizationCapabilityCache : ICapabilityBag<OemSynchronizationPropertyId>
    {
    }
}
