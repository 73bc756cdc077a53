/*
 * A capability bag keyed by ImagingSimulatorPropertyId over a server property bag on the client
 * side; it adds nothing beyond choosing that key type.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging.Simulator;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.Simulator
{
    public class ImagingSimulatorCapabilityCache : CapabilityBagBase<ImagingSimulatorPropertyId>
    {
        public ImagingSimulatorCapabilityCache(IPropertyBag server) : base(server)
        {
            // Called on the client side.
        }
    }
}
