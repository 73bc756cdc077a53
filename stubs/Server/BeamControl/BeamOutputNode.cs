// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.Threading.Tasks;
using System.Windows;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.StandIn.BeamControl
{
    /// <summary>
    /// A scanning node that drives the X and Y scan outputs: its voltage limits lie within what the
    /// outputs can drive, and the scan area within the limits; a line takes its pixels (run-up
    /// pixels included) times the dwell time plus the chord start pause; the beam goes to a
    /// position as far as the limits let it.
    /// </summary>
    public abstract class BeamOutputNode<TNotify> : ScanNode<TNotify>
    {
        private readonly ScanVoltageLimitsCapabilities outputs = new ScanVoltageLimitsCapabilities(-10, 10);

        protected BeamOutputNode()
        {
            this.Bag.Add(nameof(BeamControlPropertyId.ExternalControl), false);
            this.Bag.Add(nameof(BeamControlPropertyId.ScanVoltageLimits), new ScanVoltageLimits(-10, 10), this.outputs, "V");
            this.Bag.Add(nameof(BeamControlPropertyId.ScanAreaVoltages), new ScanAreaVoltages(new Rect(-10, -10, 20, 20)), this.outputs, "V");
            this.Bag.Add(nameof(BeamControlPropertyId.Dwell_us), 1.0, new CapabilityRange<double>(0.1, 100000), "us");
            this.Bag.Add(nameof(BeamControlPropertyId.ChordStartPause_us), 0u, new CapabilityRange<uint>(0, 100000), "us");
            this.Bag.Rule = this.CheckVoltages;
        }

        protected virtual uint RunUpPixels => 0;

        public void PositionBeam(BeamLocation location)
        {
            var limits = this.Bag.Get<ScanVoltageLimits>(nameof(BeamControlPropertyId.ScanVoltageLimits));
            var reached = new BeamLocation(Clamp(location.X, limits), Clamp(location.Y, limits));
            Task.Run(() => this.Send("BeamPositioned", reached));
        }

        protected override TimeSpan LineTime(int lineSteps)
        {
            var microseconds = ((lineSteps + this.RunUpPixels) * this.Bag.Get<double>(nameof(BeamControlPropertyId.Dwell_us)))
                               + this.Bag.Get<uint>(nameof(BeamControlPropertyId.ChordStartPause_us));
            return TimeSpan.FromTicks((long)(microseconds * 10));
        }

        private static double Clamp(double value, ScanVoltageLimits limits) => Math.Max(limits.Minimum, Math.Min(limits.Maximum, value));

        private string CheckVoltages(PropertyPath path, object value)
        {
            if (value is ScanVoltageLimits limits && (limits.Minimum < this.outputs.Minimum || limits.Maximum > this.outputs.Maximum || limits.Minimum >= limits.Maximum))
            {
                return $"{path}: {limits.Minimum} V to {limits.Maximum} V is not a range within {this.outputs.Minimum} V to {this.outputs.Maximum} V.";
            }

            var within = this.Bag.Get<ScanVoltageLimits>(nameof(BeamControlPropertyId.ScanVoltageLimits));
            if (value is ScanAreaVoltages area && (area.Area.Left < within.Minimum || area.Area.Top < within.Minimum || area.Area.Right > within.Maximum || area.Area.Bottom > within.Maximum))
            {
                return $"{path}: {area.Area} lies outside the scan voltage limits {within.Minimum} V to {within.Maximum} V.";
            }

            return null;
        }
    }
}
