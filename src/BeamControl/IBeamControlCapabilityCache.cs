using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl
{
    /// <summary>
    /// The capabilities of a beam control node, by property id.
    /// </summary>
    public interface IBeamControlCapabilityCache : ICapabilityBag<BeamControlPropertyId>
    {
    }
}
