/*
 * xUnit tests of the OEM synchronization helper against the StandIn node. They cover relaying scan
 * events and the server disconnect, settings and the server-driven state, the diagnostic counters,
 * capabilities, stopping a scan, and the shape rules outside raster mode. Most tests use one
 * lazily created helper whose event handlers are never removed, so BlockingCollections pick out
 * each test's own Finished event. Tests that change settings set them back to raster mode and 1 µs
 * per pixel.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.Scan;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSynchronization;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSynchronization.Helper;
using NORVOLOR.Mustang.Acquisition.StandIn.OemSynchronization;
using Xunit;
using static NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.BeamControl.BeamControlTests;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.OemSynchronization
{
    [Collection("OemSynchronization")]
    public class OemSynchronizationTests
    {
        private static readonly Lazy<OemSynchronizationHelper> SharedHelper = new Lazy<OemSynchronizationHelper>(() => new OemSynchronizationHelper(new OemSynchronizationControlClient(StandIn.AddressOf<ISaturnOEMSynchronizationControl>())));

        private static OemSynchronizationHelper Helper => SharedHelper.Value;

        private static OemSynchronizationNode Node => StandIn.Node<OemSynchronizationNode>();

        [Fact]
        public void HelperPassesOnTheScanEventsAndTheServerDisconnect()
        {
            // A client and helper of its own, so the disconnect notification below does not touch
            // the shared helper.
            var client = new OemSynchronizationControlClient(StandIn.AddressOf<ISaturnOEMSynchronizationControl>());
            var helper = new OemSynchronizationHelper(client);
            var log = new ConcurrentQueue<string>();
            helper.Started += (sender, e) => log.Enqueue("Started");
            helper.FrameStarted += (sender, e) => log.Enqueue("FrameStarted " + e.FrameNumber);
            helper.FrameComplete += (sender, e) => log.Enqueue("FrameComplete " + e.FrameNumber);
            helper.Finished += (sender, e) => log.Enqueue($"Finished {e.ScanResult.Result} {e.ScanResult.FramesScanned}");
            helper.ServerDisconnected += (sender, e) => log.Enqueue("Disconnected");
            Assert.True(client.IsConnected);

            helper.SetupScan(Scan(new LineScanShape(10)), 2, new Size(1, 1));
            helper.StartScan();
            Assert.True(Wait.Until(() => log.Any(e => e.StartsWith("Finished"))));
            // The node raises the Disconnected callback, which the helper is expected to pass on
            // as ServerDisconnected after the scan's Finished event.
            Node.Notify<ISaturnServerNotify>(session => session.Disconnected());
            Assert.True(Wait.Until(() => log.Contains("Disconnected")));
            Assert.Equal(new[] { "Started", "FrameStarted 1", "FrameComplete 1", "FrameStarted 2", "FrameComplete 2", "Finished Completed 2", "Disconnected" }, log);
        }

        [Fact]
        public void SettingsGoToTheServerAndTheStateFollowsIt()
        {
            var changed = new ConcurrentQueue<string>();
            Helper.PropertyChanged += (sender, e) => changed.Enqueue(e.PropertyName);
            Helper.OemSynchronizationMode = OemSynchronizationMode.Pixel;
            Helper.OemSynchronizationThrottle = true;
            Helper.OemSynchronizationThrottleEnable = true;
            Helper.TimePerPixel_us = 2.5;
            Helper.TimeSyncToPixelStart_us = 0.3;
            Assert.Equal(OemSynchronizationMode.Pixel, Node.Bag.Get<OemSynchronizationMode>(nameof(OemSynchronizationPropertyId.Mode)));
            Assert.True(Helper.OemSynchronizationThrottle && Helper.OemSynchronizationThrottleEnable);
            Assert.Equal(2.5, Node.Bag.Get<double>(nameof(OemSynchronizationPropertyId.TimePerPixel_us)));
            Assert.Equal(0.3, Helper.TimeSyncToPixelStart_us);
            // 0.1 µs is refused by the server with a ValidationFault.
            Assert.Throws<FaultException<ValidationFault>>(() => Helper.TimePerPixel_us = 0.1);

            // A state change made on the server reaches the helper asynchronously, hence the wait.
            Node.Bag.Set(nameof(OemSynchronizationPropertyId.State), OemSynchronizationStates.Scanning);
            Assert.True(Wait.Until(() => Helper.OemSynchronizationState == OemSynchronizationStates.Scanning));
            Assert.Contains(nameof(Helper.OemSynchronizationState), changed);
            // Restores idle state, raster mode and 1 µs per pixel for later tests.
            Node.Bag.Set(nameof(OemSynchronizationPropertyId.State), OemSynchronizationStates.Idle);
            Helper.OemSynchronizationMode = OemSynchronizationMode.Raster;
            Helper.TimePerPixel_us = 1;
        }

        [Fact]
        public void DiagnosticsCountTheFramesLinesAndPixelsOfTheScan()
        {
            // Lets the test block with a 10000 timeout until this scan finishes.
            var finished = new BlockingCollection<ScanResultEventArgs>();
            Helper.Finished += (sender, e) => finished.Add(e);
            Helper.SetupScan(Scan(new RectangleScanShape(40, 3)), 2, new Size(1, 1));
            Helper.StartScan();

            Assert.True(finished.TryTake(out _, 10000));
            // The frame counter may update after Finished, so it is polled.
            Assert.True(Wait.Until(() => Helper.Diagnostic_FrameCount == 2));
            // Expected counts for two frames of a 40 by 3 rectangle: 3 lines, and 40 as the pixel
            // count.
            Assert.Equal(3, Helper.Diagnostic_LineCount);
            Assert.Equal(40u, Helper.Diagnostic_PixelCount);
        }

        [Fact]
        public void CapabilitiesAreTheLocalRangesTheModesAndTheServerRanges()
        {
            // Frame, pixel and line ranges are local limits, while the modes and the timing ranges
            // come from the server.
            var capabilities = Helper.Capabilities;
            Assert.Equal(1, capabilities.NumberOfFrames.Min);
            Assert.Equal(int.MaxValue, capabilities.NumberOfPixels.Max);
            Assert.Equal(ushort.MaxValue, capabilities.LinesPerFrame.Max);
            Assert.Equal(new[] { OemSynchronizationMode.Raster, OemSynchronizationMode.Pixel }, capabilities.OemSynchronizationModes.ToArray());
            Assert.Equal(0.5, capabilities.TimePerPixel_us.Step);
            Assert.Equal(100, capabilities.TimeSyncToPixelStart_us.Max);
        }

        [Fact]
        public void StopEndsTheScanAndOutsideRasterModeOnlyOneLineOrRectangleIsAccepted()
        {
            var finished = new BlockingCollection<ScanResultEventArgs>();
            Helper.Finished += (sender, e) => finished.Add(e);
            // 1000 µs per pixel over 200 pixels and 5 frames keeps the scan running long enough to
            // stop it; a rectangle plus a point is accepted in raster mode.
            Helper.TimePerPixel_us = 1000;
            Helper.SetupScan(Scan(new RectangleScanShape(20, 10), new PointScanShape()), 5, new Size(1, 1));
            Helper.StartScan();
            Assert.True(Wait.Until(() => Helper.OemSynchronizationState == OemSynchronizationStates.Scanning));
            Helper.StopScan(ScanStopMode.Immediate);
            Assert.True(finished.TryTake(out var result, 10000));
            Assert.Equal(CommonData.Saturn.Acquisition.AcquisitionResult.Stopped, result.ScanResult.Result);
            Helper.TimePerPixel_us = 1;

            // In Pixel mode SetupScan needs exactly one line or rectangle of at most
            // ushort.MaxValue pixels: an empty scan, two lines, a point or a 65536-pixel line
            // throw, while a 65535-wide rectangle is accepted.
            Helper.OemSynchronizationMode = OemSynchronizationMode.Pixel;
            try
            {
                Assert.Throws<InvalidOperationException>(() => Helper.SetupScan(Scan(), 1, new Size(1, 1)));
                Assert.Throws<InvalidOperationException>(() => Helper.SetupScan(Scan(new LineScanShape(5), new LineScanShape(5)), 1, new Size(1, 1)));
                Assert.Throws<InvalidOperationException>(() => Helper.SetupScan(Scan(new PointScanShape()), 1, new Size(1, 1)));
                Assert.Throws<InvalidOperationException>(() => Helper.SetupScan(Scan(new LineScanShape(ushort.MaxValue + 1)), 1, new Size(1, 1)));
                Helper.SetupScan(Scan(new RectangleScanShape(ushort.MaxValue, 2)), 1, new Size(1, 1));
            }
            finally
            {
                // Raster mode is restored even if an assertion fails.
                Helper.OemSynchronizationMode = OemSynchronizationMode.Raster;
            }
        }
    }
}
