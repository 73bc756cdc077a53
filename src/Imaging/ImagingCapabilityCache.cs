/*
 * A capability bag keyed by ImagingPropertyId that sits over a server property bag on the client
 * side and is exposed through IImagingCapabilityCache.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;
using System.Runtime.Serialization;
namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging
{
    [DataContract(Name = "ImagingCapabilityCache", Namespace = "http://vendor.example/acquisition/saturn/imaging/capabilitycache")]
    public class ImagingCapabilityCache : CapabilityBagBase<ImagingPropertyId>, IImagingCapabilityCache
    {
        public ImagingCapabilityCache(IPropertyBag server) : base(server)
        {
            // Called on the client side.
        }

        /// <summary>
        /// Adds no cleanup of its own; all disposal is done by the base bag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
