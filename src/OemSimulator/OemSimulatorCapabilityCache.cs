/*
 * Gives a capability bag keyed by beam control property ids over the property bag server passed
 * in; all behaviour beyond construction comes from CapabilityBagBase.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSimulator
{
    internal class OemSimulatorCapabilityCache : CapabilityBagBase<BeamControlPropertyId>, IOemSimulatorCapabilityCache
    {
        public OemSimulatorCapabilityCache(IPropertyBag server) : base(server)
        {
        }
    }
}
