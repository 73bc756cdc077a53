using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.Scan;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl.Helper;
using NORVOLOR.Mustang.Acquisition.StandIn.BeamControl;
using Xunit;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.BeamControl
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, not in parallel, so these tests
    /// never race each other for the same node.
    /// </summary>
    [Collection("BeamControl")]
    public class BeamControlTests
    {
        /// <summary>
        /// The client is built on first access and shared by every test here, so its connection and
        /// any state it caches carry over from test to test.
        /// </summary>
        private static readonly Lazy<BeamControlControlClient> SharedClient = new Lazy<BeamControlControlClient>(() => new BeamControlControlClient(StandIn.AddressOf<IBeamControlControl>()));

        private static BeamControlControlClient Client => SharedClient.Value;

        /// <summary>
        /// The server-side object behind the client; writing to its Bag stands in for a change on
        /// the hardware.
        /// </summary>
        private static BeamControlNode Node => StandIn.Node<BeamControlNode>();

        /// <summary>
        /// Wraps each shape in a ScanObject, keeping the order of the arguments.
        /// </summary>
        internal static ScanObjectCollection Scan(params IScanShape[] shapes) => new ScanObjectCollection(shapes.Select(s => new ScanObject(s)));

        [Fact]
        public void ConnectsOnFirstUse()
        {
            // A fresh client rather than the shared one, which an earlier test may already have
            // connected.
            var client = new BeamControlControlClient(StandIn.AddressOf<IBeamControlControl>());
            Assert.False(client.IsConnected);
            // The first property read is expected to open the connection; creating the client did
            // not.
            client.PropertyBag.GetValue<BeamControlPropertyId, TargetComponentInfo>(BeamControlPropertyId.TargetComponentInfo);
            Assert.True(client.IsConnected);
        }

        [Fact]
        public void PositionedBeamStaysWithinTheScanVoltageLimits()
        {
            using (var helper = new BeamControlBeamHelper(Client))
            {
                // A blocking collection lets the test thread wait, up to the 10000 ms timeout of
                // TryTake below, for an event raised on another thread.
                var reached = new BlockingCollection<BeamLocationEventArgs>();
                helper.BeamPositioned += (sender, e) => reached.Add(e);
                // With limits of -5 to 5, the request for (3, 12) is expected to arrive as (3, 5):
                // X is inside the limits and is kept, while Y is cut to the upper limit. These
                // limits are not put back here; a later test sets its own before relying on them.
                Node.Bag.Set(nameof(BeamControlPropertyId.ScanVoltageLimits), new ScanVoltageLimits(-5, 5));

                helper.PositionBeam(new BeamLocation(3, 12));

                Assert.True(reached.TryTake(out var location, 10000));
                Assert.Equal(3, location.BeamLocation.X);
                Assert.Equal(5, location.BeamLocation.Y);
            }
        }

        [Fact]
        public void ScanSendsItsEventsInOrderAndPausesAtEndOfEachFrame()
        {
            using (var helper = new BeamControlAcquisitionHelper(Client))
            {
                var log = Record(helper);
                // The expected log below has two frames.
                helper.SetupScan(Scan(new RectangleScanShape(20, 2)), 2, 1, new Size(1, 1));
                // With true, the test expects the scan to stop after frame 1 with
                // PausedAtEndOfFrame and wait for TryResumeEndOfFramePause.
                helper.StartScan(true);

                Assert.True(Wait.Until(() => log.Contains("PausedAtEndOfFrame 1")));
                // The resume has to be accepted while the scan sits in the end-of-frame pause.
                Assert.True(helper.TryResumeEndOfFramePause());
                Assert.True(Wait.Until(() => log.Any(e => e.StartsWith("Finished"))));
                // There is no PausedAtEndOfFrame 2: the last frame is followed directly by
                // Finished, with Completed and two frames scanned.
                Assert.Equal(new[] { "Started", "FrameStarted 1", "FrameComplete 1", "PausedAtEndOfFrame 1", "Resuming", "Resumed", "FrameStarted 2", "FrameComplete 2", "Finished Completed 2" }, log);
            }
        }

        [Fact]
        public void StopEndsTheScanAtOnceOrAtTheEndOfTheFrame()
        {
            using (var helper = new BeamControlAcquisitionHelper(Client))
            {
                var log = Record(helper);
                Node.Bag.Set(nameof(BeamControlPropertyId.Dwell_us), 1000.0);
                helper.SetupScan(Scan(new RectangleScanShape(8, 20)), 50, 1, new Size(1, 1));
                foreach (var mode in new[] { ScanStopMode.Immediate, ScanStopMode.EndOfFrame })
                {
                    // Empties the queue left by the previous mode's run, so the Finished check and
                    // the frame numbers refer to this run only.
                    while (log.TryDequeue(out _))
                    {
                    }

                    helper.StartScan(false);
                    Assert.True(Wait.Until(() => log.Contains("FrameStarted 1")));
                    helper.StopScan(mode);
                    Assert.True(Wait.Until(() => log.Any(e => e.StartsWith("Finished"))));
                    // The number of the frame that was running when the stop took effect, taken
                    // from the last FrameStarted entry.
                    var frame = int.Parse(log.Last(e => e.StartsWith("FrameStarted")).Split(' ')[1]);
                    // If the stop lands in frame 3, Immediate is expected to end with
                    // "FrameStarted 3" and "Finished Stopped 2", so the cut frame is not counted.
                    // EndOfFrame is expected to end with "FrameStarted 3", "FrameComplete 3" and
                    // "Finished Stopped 3".
                    var expected = mode == ScanStopMode.Immediate
                                       ? new[] { "FrameStarted " + frame, $"Finished Stopped {frame - 1}" }
                                       : new[] { "FrameStarted " + frame, "FrameComplete " + frame, $"Finished Stopped {frame}" };
                    // Only the tail is compared, because how many frames ran before the stop
                    // depends on timing.
                    Assert.Equal(expected, log.Skip(log.Count - expected.Length));
                }

                Node.Bag.Set(nameof(BeamControlPropertyId.Dwell_us), 1.0);
            }
        }

        [Fact]
        public void PauseAndResumeAreAcceptedOnlyWhenThereIsSomethingToPauseOrResume()
        {
            using (var helper = new BeamControlAcquisitionHelper(Client))
            {
                var log = Record(helper);
                // Before any scan has started there is nothing to pause, so the request is
                // refused.
                Assert.False(helper.TryPause(PauseResumeReason.User));
                Node.Bag.Set(nameof(BeamControlPropertyId.Dwell_us), 1000.0);
                helper.SetupScan(Scan(new RectangleScanShape(8, 5)), 50, 1, new Size(1, 1));
                helper.StartScan(false);
                Assert.True(Wait.Until(() => log.Contains("Started")));

                Assert.True(helper.TryPause(PauseResumeReason.User));
                // A second pause while the first is under way is refused.
                Assert.False(helper.TryPause(PauseResumeReason.User));
                Assert.True(Wait.Until(() => log.Contains("Paused")));
                // This pause was requested by the user and is not an end-of-frame pause, so the
                // end-of-frame resume is refused.
                Assert.False(helper.TryResumeEndOfFramePause());
                Assert.True(helper.TryResume(PauseResumeReason.User));
                Assert.True(Wait.Until(() => log.Contains("Resumed")));
                // Once the scan has resumed there is nothing to resume, so the request is refused.
                Assert.False(helper.TryResume(PauseResumeReason.User));
                helper.StopScan(ScanStopMode.Immediate);
                Assert.True(Wait.Until(() => log.Any(e => e.StartsWith("Finished"))));
                // The prefix filter would also catch PausedAtEndOfFrame entries, but
                // StartScan(false) raises none; the check asks for exactly one pause and resume
                // cycle in order.
                Assert.Equal(new[] { "Pausing", "Paused", "Resuming", "Resumed" }, log.Where(e => e.StartsWith("Paus") || e.StartsWith("Resum")));
                Node.Bag.Set(nameof(BeamControlPropertyId.Dwell_us), 1.0);
            }
        }

        [Fact]
        public void ScanStateFollowsTheServer()
        {
            using (var helper = new BeamControlAcquisitionHelper(Client))
            {
                var changed = new ConcurrentQueue<string>();
                helper.PropertyChanged += (sender, e) => changed.Enqueue(e.PropertyName);
                Assert.Equal(BeamControlStates.Idle, helper.BeamControlState_Primary);

                helper.SetupScan(Scan(new LineScanShape(10)), 1, 1, new Size(1, 1));
                // SetupScan is expected to switch the server's scan configuration to Primary; the
                // test waits because the change comes back asynchronously.
                Assert.True(Wait.Until(() => helper.ScanConfiguration == ScanConfiguration.Primary));
                helper.StartScan(false);
                // At least two notifications with the state back at Idle mean the primary state
                // left Idle during the one-frame line scan and returned to it.
                Assert.True(Wait.Until(() => changed.Count(n => n == nameof(helper.BeamControlState_Primary)) >= 2 && helper.BeamControlState_Primary == BeamControlStates.Idle));
                Node.Bag.Set(nameof(BeamControlPropertyId.BeamControlState_Secondary), BeamControlStates.Scanning);
                Assert.True(Wait.Until(() => helper.BeamControlState_Secondary == BeamControlStates.Scanning));
                Assert.Contains(nameof(helper.BeamControlState_Secondary), changed);
                Node.Bag.Set(nameof(BeamControlPropertyId.BeamControlState_Secondary), BeamControlStates.Idle);
            }
        }

        [Fact]
        public void ConfigurationGoesToTheServerAndServerChangesComeBackWithoutEcho()
        {
            // Limits of -10 to 10 make the scan area of -2 to 2 set below acceptable, whatever
            // limits an earlier test left on the node.
            Node.Bag.Set(nameof(BeamControlPropertyId.ScanVoltageLimits), new ScanVoltageLimits(-10, 10));
            using (var helper = new BeamControlConfigurationHelper(Client))
            {
                var changed = new ConcurrentQueue<string>();
                helper.PropertyChanged += (sender, e) => changed.Enqueue(e.PropertyName);
                Assert.Equal("Scan generator", helper.TargetComponentInfo.Name);

                helper.ExternalControl = true;
                helper.MainsSyncMode = MainsSyncMode.External;
                helper.MappingPixelSyncOutEnable = true;
                helper.ScanAreaVoltages = new ScanAreaVoltages(new Rect(-2, -2, 4, 4));
                // The helper's writes are checked on the node without waiting, so each setter is
                // expected to reach the server before it returns.
                Assert.True(Node.Bag.Get<bool>(nameof(BeamControlPropertyId.ExternalControl)));
                Assert.Equal(MainsSyncMode.External, Node.Bag.Get<MainsSyncMode>(nameof(BeamControlPropertyId.MainsSyncMode)));
                Assert.True(Node.Bag.Get<bool>(nameof(BeamControlPropertyId.MappingPixelSyncOutEnable)));
                Assert.Equal(new Rect(-2, -2, 4, 4), Node.Bag.Get<ScanAreaVoltages>(nameof(BeamControlPropertyId.ScanAreaVoltages)).Area);

                // The count watches the node for writes that come from clients. It is expected to
                // stay at 0 through the server-side SetAll and through the helper's handling of
                // those changes, so no client write is echoed back.
                var written = 0;
                Action<IReadOnlyList<PropertyObjectIdValuePair>> count = changes => written++;
                Node.Bag.Written += count;
                Node.Bag.SetAll(new[]
                {
                    new PropertyObjectIdValuePair(nameof(BeamControlPropertyId.ExternalControl), false),
                    new PropertyObjectIdValuePair(nameof(BeamControlPropertyId.ExternalMainsSyncSignalDetected), true),
                    new PropertyObjectIdValuePair(nameof(BeamControlPropertyId.MainsSyncMode), MainsSyncMode.Internal),
                    new PropertyObjectIdValuePair(nameof(BeamControlPropertyId.MappingPixelSyncOutEnable), false),
                    new PropertyObjectIdValuePair(nameof(BeamControlPropertyId.ScanVoltageLimits), new ScanVoltageLimits(-8, 8)),
                });
                // The changes arrive as notifications at their own pace, so the test waits on
                // several of them together before it checks single values.
                Assert.True(Wait.Until(() => helper.ScanVoltageLimits == new ScanVoltageLimits(-8, 8) && !helper.MappingPixelSyncOutEnable && changed.Contains(nameof(helper.ExternalControl))));
                Assert.False(helper.ExternalControl);
                Assert.True(helper.ExternalMainsSyncSignalDetected);
                Assert.Contains(nameof(helper.ScanVoltageLimits), changed);
                Assert.True(Wait.Until(() => helper.MainsSyncMode == MainsSyncMode.Internal));
                // MainsSyncMode is notified exactly twice: once for the helper's own write of
                // External above, and once for Internal coming from the server.
                Assert.Equal(2, changed.Count(n => n == nameof(helper.MainsSyncMode)));
                Assert.Equal(0, written);
                Node.Bag.Written -= count;
                // Leaves the mode at Off for the tests that follow.
                helper.MainsSyncMode = MainsSyncMode.Off;
            }
        }

        [Fact]
        public void RefusedSettingsAndMissingHardwareThrow()
        {
            using (var helper = new BeamControlConfigurationHelper(Client))
            {
                // -12 lies below the -10 minimum reported in CapabilitiesComeFromTheServer, so the
                // server refuses it with a ValidationFault.
                Assert.Throws<FaultException<ValidationFault>>(() => helper.ScanVoltageLimits = new ScanVoltageLimits(-12, 10));
                // This area starts at -11 volts, outside the -10 to 10 range.
                Assert.Throws<FaultException<ValidationFault>>(() => helper.ScanAreaVoltages = new ScanAreaVoltages(new Rect(-11, 0, 1, 1)));
            }

            // Without this property on the server, a helper on a newly built client is expected to
            // report that the feature is missing and to refuse writes with NotSupportedException.
            // The finally block adds the property back as false.
            Node.Bag.Remove(nameof(BeamControlPropertyId.MappingPixelSyncOutEnable));
            try
            {
                // The client and helper are built after the removal, so they see the property as
                // missing from the start.
                var helper = new BeamControlConfigurationHelper(new BeamControlControlClient(StandIn.AddressOf<IBeamControlControl>()));
                Assert.False(helper.HasMappingPixelSyncOut);
                Assert.Throws<NotSupportedException>(() => helper.MappingPixelSyncOutEnable = false);
            }
            finally
            {
                Node.Bag.Add(nameof(BeamControlPropertyId.MappingPixelSyncOutEnable), false);
            }
        }

        [Fact]
        public void CapabilitiesComeFromTheServer()
        {
            using (var capabilities = new BeamControlCapabilityHelper(Client))
            {
                // Each limit read here is the one the server's node declares for that setting.
                Assert.Equal(100000u, capabilities.ChordStartPauseCapabilities.Max);
                Assert.Equal(0.1, capabilities.DwellTimeCapabilities.Min);
                Assert.Equal(new[] { MainsSyncMode.Off, MainsSyncMode.Internal, MainsSyncMode.External }, capabilities.MainsSyncModeCapabilities.ToArray());
                Assert.Equal(1000u, capabilities.RunUpPixelsCapabilities.Max);
                Assert.Equal(-10, capabilities.ScanVoltageLimitsCapabilities.Minimum);
                Assert.Equal(10, capabilities.ScanAreaVoltagesCapabilities.Maximum);
            }
        }

        /// <summary>
        /// Subscribes before the test starts a scan, so no event is missed. A concurrent queue is
        /// used because the handlers run on other threads while the test reads it. Finished is
        /// logged as its result followed by the number of frames scanned, for example "Finished
        /// Stopped 2".
        /// </summary>
        private static ConcurrentQueue<string> Record(BeamControlAcquisitionHelper helper)
        {
            var log = new ConcurrentQueue<string>();
            helper.Started += (sender, e) => log.Enqueue("Started");
            helper.FrameStarted += (sender, e) => log.Enqueue("FrameStarted " + e.FrameNumber);
            helper.FrameComplete += (sender, e) => log.Enqueue("FrameComplete " + e.FrameNumber);
            helper.PausedAtEndOfFrame += (sender, e) => log.Enqueue("PausedAtEndOfFrame " + e.FrameNumber);
            helper.Pausing += (sender, e) => log.Enqueue("Pausing");
            helper.Paused += (sender, e) => log.Enqueue("Paused");
            helper.Resuming += (sender, e) => log.Enqueue("Resuming");
            helper.Resumed += (sender, e) => log.Enqueue("Resumed");
            helper.Finished += (sender, e) => log.Enqueue($"Finished {e.ScanResult.Result} {e.ScanResult.FramesScanned}");
            return log;
        }
    }
}
