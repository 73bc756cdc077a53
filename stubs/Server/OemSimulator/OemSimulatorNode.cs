// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSimulator;
using NORVOLOR.Mustang.Acquisition.StandIn.BeamControl;

namespace NORVOLOR.Mustang.Acquisition.StandIn.OemSimulator
{
    /// <summary>
    /// The OEM simulator: scan outputs and scans as on the beam control, without run-up pixels or
    /// state properties.
    /// </summary>
    public sealed class OemSimulatorNode : BeamOutputNode<IOemSimulatorNotify>
    {
    }
}
