// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.Linq;
using System.Windows;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.DriftCorrection;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl;

namespace NORVOLOR.Mustang.Acquisition.StandIn.BeamControl
{
    /// <summary>
    /// The beam control: its primary scan's state follows the scan it runs, and setting up a scan
    /// configures the primary scan. The secondary state changes only when the node is told to.
    /// Drift correction offsets (BeamOffsetSettings, written by a client or by the drift
    /// correction node) are applied in steps of their resolution, from the start of the next chord
    /// (BeamOffsetState reason 0, pixel 0); DriftCorrectionOffset is the offset in force.
    /// </summary>
    public sealed class BeamControlNode : BeamOutputNode<IBeamControlNotify>
    {
        public BeamControlNode()
        {
            this.Bag.Add(nameof(BeamControlPropertyId.BeamControlState_Primary), BeamControlStates.Idle);
            this.Bag.Add(nameof(BeamControlPropertyId.BeamControlState_Secondary), BeamControlStates.Idle);
            this.Bag.Add(nameof(BeamControlPropertyId.ScanConfiguration), ScanConfiguration.None);
            this.Bag.Add(nameof(BeamControlPropertyId.ExternalMainsSyncSignalDetected), false);
            this.Bag.Add(nameof(BeamControlPropertyId.MainsSyncMode), MainsSyncMode.Off, CapabilityList<MainsSyncMode>.CreateFromEnum());
            this.Bag.Add(nameof(BeamControlPropertyId.MappingPixelSyncOutEnable), false);
            this.Bag.Add(nameof(BeamControlPropertyId.RunUpPixels), 2u, new CapabilityRange<uint>(0, 1000), "pixels");
            this.Bag.Add(nameof(BeamControlPropertyId.TargetComponentInfo), new TargetComponentInfo("Scan generator"));
            this.Bag.Add(nameof(BeamControlPropertyId.ConnectedTargetComponentInfo), new TargetComponentInfo("Scan generator"));
            this.Bag.Add(nameof(BeamControlPropertyId.BeamOffsetSettings), new BeamOffsetSettings { Resolution = new Point(1, 1) });
            this.Bag.Add(nameof(BeamControlPropertyId.BeamOffsetState), new BeamOffsetState(default(Point), 0, 0));
            this.Bag.Add(nameof(BeamControlPropertyId.DriftCorrectionOffset), new DriftCorrectionOffset(default(Point)));
            this.Bag.Written += changes =>
            {
                foreach (var settings in changes.Select(c => c.Value).OfType<BeamOffsetSettings>())
                {
                    this.Bag.SetAll(Applied(settings));
                }
            };
        }

        /// <summary>
        /// Applies the offset of the settings as the drift correction node asks.
        /// </summary>
        public void ApplyOffsets(BeamOffsetSettings settings) => this.Bag.SetAll(Applied(settings).Prepend(new PropertyObjectIdValuePair(nameof(BeamControlPropertyId.BeamOffsetSettings), settings)));

        protected override uint RunUpPixels => this.Bag.Get<uint>(nameof(BeamControlPropertyId.RunUpPixels));

        protected override void ScanSetUp() => this.Bag.Set(nameof(BeamControlPropertyId.ScanConfiguration), ScanConfiguration.Primary);

        protected override void StateChanged(BeamControlStates state) => this.Bag.Set(nameof(BeamControlPropertyId.BeamControlState_Primary), state);

        private static PropertyObjectIdValuePair[] Applied(BeamOffsetSettings settings)
        {
            double Step(double value, double resolution) => resolution > 0 ? Math.Round(value / resolution, MidpointRounding.AwayFromZero) * resolution : value;
            var offset = new Point(Step(settings.Offset.X, settings.Resolution.X), Step(settings.Offset.Y, settings.Resolution.Y));
            return new[]
            {
                new PropertyObjectIdValuePair(nameof(BeamControlPropertyId.BeamOffsetState), new BeamOffsetState(offset, 0, 0)),
                new PropertyObjectIdValuePair(nameof(BeamControlPropertyId.DriftCorrectionOffset), new DriftCorrectionOffset(offset)),
            };
        }
    }
}
