using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Fsd;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd
{
    /// <summary>
    /// The capabilities of an FSD node, by <see cref="FsdPropertyId"/>.
    /// </summary>
    public interface IFsdCapabilityCache : ICapabilityBag<FsdPropertyId>
    {
    }
}
