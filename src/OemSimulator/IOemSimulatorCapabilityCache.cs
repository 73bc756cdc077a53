using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSimulator
{
    /// <summary>
    /// The capabilities of an OEM simulator node, by beam control property id.
    /// </summary>
    public interface IOemSimulatorCapabilityCache : ICapabilityBag<BeamControlPropertyId>
    {
    }
}
