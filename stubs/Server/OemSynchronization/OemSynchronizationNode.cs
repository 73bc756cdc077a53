// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSynchronization;
using NORVOLOR.Mustang.Acquisition.StandIn.BeamControl;

namespace NORVOLOR.Mustang.Acquisition.StandIn.OemSynchronization
{
    /// <summary>
    /// The OEM synchronization module: a line takes its pixels times the time per pixel; the
    /// diagnostics follow the frame, the line within the frame and the pixels of the line last
    /// scanned; the state is Scanning while a scan runs.
    /// </summary>
    public sealed class OemSynchronizationNode : ScanNode<ISaturnOEMSynchronizationNotify>
    {
        public OemSynchronizationNode()
        {
            this.Bag.Add(nameof(OemSynchronizationPropertyId.State), OemSynchronizationStates.Idle);
            this.Bag.Add(nameof(OemSynchronizationPropertyId.Mode), OemSynchronizationMode.Raster, CapabilityList<OemSynchronizationMode>.CreateFromEnum());
            this.Bag.Add(nameof(OemSynchronizationPropertyId.Throttle), false);
            this.Bag.Add(nameof(OemSynchronizationPropertyId.ThrottleEnable), false);
            this.Bag.Add(nameof(OemSynchronizationPropertyId.TimePerPixel_us), 1.0, new CapabilitySteppedRange<double>(0.5, 100000, 0.5), "us");
            this.Bag.Add(nameof(OemSynchronizationPropertyId.TimeSyncToPixelStart_us), 0.0, new CapabilitySteppedRange<double>(0, 100, 0.1), "us");
            this.Bag.Add(nameof(OemSynchronizationPropertyId.Diagnostic_FrameCount), 0u);
            this.Bag.Add(nameof(OemSynchronizationPropertyId.Diagnostic_LineCount), (ushort)0);
            this.Bag.Add(nameof(OemSynchronizationPropertyId.Diagnostic_PixelCount), 0u);
        }

        protected override TimeSpan LineTime(int lineSteps)
        {
            return TimeSpan.FromTicks((long)(lineSteps * this.Bag.Get<double>(nameof(OemSynchronizationPropertyId.TimePerPixel_us)) * 10));
        }

        protected override void StateChanged(BeamControlStates state)
        {
            this.Bag.Set(nameof(OemSynchronizationPropertyId.State), state == BeamControlStates.Idle ? OemSynchronizationStates.Idle : OemSynchronizationStates.Scanning);
        }

        protected override void LineScanned(int frame, int line, int pixels)
        {
            this.Bag.SetAll(new[]
            {
                new PropertyObjectIdValuePair(nameof(OemSynchronizationPropertyId.Diagnostic_FrameCount), frame),
                new PropertyObjectIdValuePair(nameof(OemSynchronizationPropertyId.Diagnostic_LineCount), line),
                new PropertyObjectIdValuePair(nameof(OemSynchronizationPropertyId.Diagnostic_PixelCount), pixels),
            });
        }
    }
}
