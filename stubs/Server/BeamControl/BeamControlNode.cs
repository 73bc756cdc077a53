// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl;

namespace NORVOLOR.Mustang.Acquisition.StandIn.BeamControl
{
    /// <summary>
    /// The beam control: its primary scan's state follows the scan it runs, and setting up a scan
    /// configures the primary scan. The secondary state changes only when the node is told to.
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
        }

        protected override uint RunUpPixels => this.Bag.Get<uint>(nameof(BeamControlPropertyId.RunUpPixels));

        protected override void ScanSetUp() => this.Bag.Set(nameof(BeamControlPropertyId.ScanConfiguration), ScanConfiguration.Primary);

        protected override void StateChanged(BeamControlStates state) => this.Bag.Set(nameof(BeamControlPropertyId.BeamControlState_Primary), state);
    }
}
