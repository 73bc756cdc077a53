using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging
{
    /// <summary>
    /// The capabilities of an imaging node, by <see cref="ImagingPropertyId"/>.
    /// </summary>
    public interface IImagingCapabilityCache : ICapabilityBag<ImagingPropertyId>
    {
    }
}
