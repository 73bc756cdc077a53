/*
 * Exposes beam-control capabilities as a capability bag keyed by BeamControlPropertyId, read
 * through the property bag handed to the base constructor. The data contract attribute fixes its
 * serialized name and namespace, and its Dispose override only defers to the base.
 */
using System.Runtime.Serialization;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl
{
    [DataContract(Name = "BeamControlCapabilityCache", Namespace = "http://schemas.vendor.example/acquisition/saturn/beamcontrol/capabilitycache")]
    public class BeamControlCapabilityCache : CapabilityBagBase<BeamControlPropertyId>, IBeamControlCapabilityCache
    {
        public BeamControlCapabilityCache(IPropertyBag server)
           : base(server)
        {
        }

        

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
