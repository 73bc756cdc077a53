// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DetectorControl;
using NORVOLOR.Mustang.Acquisition.StandIn.Core;

namespace NORVOLOR.Mustang.Acquisition.StandIn.DetectorControl
{
    /// <summary>
    /// The detector control service: each command goes to the node, which moves the detector and
    /// reports it through the property bag.
    /// </summary>
    public sealed class DetectorControlService : PropertyBagService<DetectorControlNode>, ISaturnDetectorControl
    {
        public void HomeDetector() => this.Node.HomeDetector();

        public void Insert() => this.Node.Insert();

        public void InsertTo(double position) => this.Node.InsertTo(position);

        public void Retract() => this.Node.Retract();

        public void StopInsertion() => this.Node.StopInsertion();

        public void TiltUp() => this.Node.TiltUp();

        public void TiltTo(double angle) => this.Node.TiltTo(angle);

        public void SetElevation(double position) => this.Node.SetElevation(position);

        public void TiltDown() => this.Node.TiltDown();

        public void StopTilt() => this.Node.StopTilt();

        public void ClearAllProximityAlerts() => this.Node.ClearAllProximityAlerts();

        public void ClearSoftStops() => this.Node.ClearSoftStops();

        public void SetInsertionSoftStop() => this.Node.SetInsertionSoftStop();

        public void SetTiltSoftStop() => this.Node.SetTiltSoftStop();
    }
}
