/*
 * xUnit tests of the OEM simulator client against the StandIn node. They cover finding the service
 * by serial number, cancellation, scan event order including the pause at the end of a frame,
 * pause, resume and stop, two-way configuration, and capabilities. The tests share one lazily
 * created client. Record attaches new handlers to that client on each call and never removes them,
 * so each test's log only holds events raised after its own Record call, and earlier logs keep
 * filling.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.Scan;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.SystemManager;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSimulator;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSimulator.Helper;
using NORVOLOR.Mustang.Acquisition.StandIn.OemSimulator;
using Xunit;
using static NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.BeamControl.BeamControlTests;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.OemSimulator
{
    /// <summary>
    /// The connection helper that gives the program its simulator client needs WPF, which Mono
    /// lacks; these tests reach the client through its internal constructor instead.
    /// </summary>
    [Collection("OemSimulator")]
    public class OemSimulatorTests
    {
        private static readonly Lazy<OemSimulatorControlClient> SharedClient = new Lazy<OemSimulatorControlClient>(() => new OemSimulatorControlClient(StandIn.AddressOf<IOemSimulatorControl>()));

        private static OemSimulatorControlClient Client => SharedClient.Value;

        private static OemSimulatorNode Node => StandIn.Node<OemSimulatorNode>();

        [Fact]
        public async Task ConnectionAttemptConnectsToTheServiceOfItsSerialNumber()
        {
            // Serial "SIM42": the service "oemsimulator_SIM7" does not match, while
            // "OEMSimulator_sim42" below does, so prefix and serial are matched without regard to
            // case.
            var attempt = new ConnectionAttempt("SIM42", CancellationToken.None);
            var other = new ServiceInformation("oemsimulator_SIM7", ServiceCategory.OEMSim, new Uri("net.tcp://localhost:1/none"));
            Assert.False(attempt.CheckComplete(new[] { other }));
            // The task completes only after CheckComplete has seen the matching service.
            var task = attempt.Start();
            Assert.True(attempt.CheckComplete(new[] { other, new ServiceInformation("OEMSimulator_sim42", ServiceCategory.OEMSim, StandIn.AddressOf<IOemSimulatorControl>()) }));

            var client = await task;
            // The returned client has already filled its property bag from the server.
            Assert.NotNull(client.PropertyBag.GetValue<BeamControlPropertyId, ScanVoltageLimits>(BeamControlPropertyId.ScanVoltageLimits));
            Assert.True(client.IsConnected);
        }

        [Fact]
        public void ConnectionAttemptStartedWithACancelledTokenEndsCancelled()
        {
            var task = new ConnectionAttempt("SIM42", new CancellationToken(true)).Start();
            // A token that is already cancelled ends the task as cancelled, within the 2000 limit
            // given to Wait.Until.
            Assert.True(Wait.Until(() => task.IsCanceled, 2000));
        }

        [Fact]
        public void ScanPausesAtTheEndOfEachFrameUntilResumed()
        {
            var log = Record();
            // Two frames of a 10 by 2 rectangle; with true passed to StartScan, the expected log
            // pauses after frame 1 but not after the last frame.
            Client.SetupScan(Scan(new RectangleScanShape(10, 2)), 2, new Size(1, 1));
            Client.StartScan(true);
            Assert.True(Wait.Until(() => log.Contains("PausedAtEndOfFrame 1")));
            Assert.True(Client.TryResume(PauseResumeReason.User));
            Assert.True(Wait.Until(() => log.Any(e => e.StartsWith("Finished"))));
            Assert.Equal(new[] { "Started", "FrameStarted 1", "FrameComplete 1", "PausedAtEndOfFrame 1", "Resuming", "Resumed", "FrameStarted 2", "FrameComplete 2", "Finished Completed 2" }, log);
        }

        [Fact]
        public void PauseResumeAndStopOfARunningScan()
        {
            var log = Record();
            // Pause is refused while no scan is running.
            Assert.False(Client.TryPause(PauseResumeReason.User));
            // 1000 µs dwell over 100 points and 20 frames keeps the scan running long enough to
            // pause; the value is set back to 1.0 at the end.
            Node.Bag.Set(nameof(BeamControlPropertyId.Dwell_us), 1000.0);
            Client.SetupScan(Scan(new RectangleScanShape(10, 10)), 20, new Size(1, 1));
            Client.StartScan(false);
            Assert.True(Wait.Until(() => log.Contains("Started")));
            Assert.True(Client.TryPause(PauseResumeReason.User));
            Assert.True(Wait.Until(() => log.Contains("Paused")));
            Assert.True(Client.TryResume(PauseResumeReason.User));
            // A second resume is refused.
            Assert.False(Client.TryResume(PauseResumeReason.User));
            Client.StopScan(ScanStopMode.Immediate);
            Assert.True(Wait.Until(() => log.Any(e => e.StartsWith("Finished Stopped"))));
            // Frame events interleave with these, so only the pause and resume entries are
            // compared.
            Assert.Equal(new[] { "Pausing", "Paused", "Resuming", "Resumed" }, log.Where(e => e.StartsWith("Paus") || e.StartsWith("Resum")));
            Node.Bag.Set(nameof(BeamControlPropertyId.Dwell_us), 1.0);
        }

        [Fact]
        public void OutputsGoToTheServerAndServerChangesComeBack()
        {
            using (var helper = new OemSimulatorConfigurationHelper(Client))
            {
                var changed = new ConcurrentQueue<string>();
                helper.PropertyChanged += (sender, e) => changed.Enqueue(e.PropertyName);
                helper.ExternalControl = true;
                helper.ScanVoltageLimits = new ScanVoltageLimits(-6, 6);
                helper.ScanAreaVoltages = new ScanAreaVoltages(new Rect(-1, -1, 2, 2));
                // Checked with no wait, so the setters are expected to reach the server before
                // returning.
                Assert.True(Node.Bag.Get<bool>(nameof(BeamControlPropertyId.ExternalControl)));
                Assert.Equal(new ScanVoltageLimits(-6, 6), Node.Bag.Get<ScanVoltageLimits>(nameof(BeamControlPropertyId.ScanVoltageLimits)));
                Assert.Equal(new Rect(-1, -1, 2, 2), Node.Bag.Get<ScanAreaVoltages>(nameof(BeamControlPropertyId.ScanAreaVoltages)).Area);

                Node.Bag.Set(nameof(BeamControlPropertyId.ExternalControl), false);
                Node.Bag.Set(nameof(BeamControlPropertyId.ScanVoltageLimits), new ScanVoltageLimits(-10, 10));
                Assert.True(Wait.Until(() => !helper.ExternalControl && helper.ScanVoltageLimits == new ScanVoltageLimits(-10, 10)));
                // The count of 2 covers the local set to true and the server's change back to
                // false.
                Assert.Equal(2, changed.Count(n => n == nameof(helper.ExternalControl)));
            }
        }

        [Fact]
        public void CapabilitiesComeFromTheServer()
        {
            using (var capabilities = new OemSimulatorCapabilityHelper(Client))
            {
                Assert.Equal(100000u, capabilities.ChordStartPause_us.Max);
                Assert.Equal(0.1, capabilities.Dwell_us.Min);
                Assert.Equal(-10, capabilities.ScanAreaVoltagesCapabilities.Minimum);
                Assert.Equal(10, capabilities.ScanVoltageLimitsCapabilities.Maximum);
            }
        }

        /// <summary>
        /// The handlers stay attached to the shared client for the rest of the run.
        /// </summary>
        private static ConcurrentQueue<string> Record()
        {
            var log = new ConcurrentQueue<string>();
            Client.Started += (sender, e) => log.Enqueue("Started");
            Client.FrameStarted += (sender, e) => log.Enqueue("FrameStarted " + e.FrameNumber);
            Client.FrameComplete += (sender, e) => log.Enqueue("FrameComplete " + e.FrameNumber);
            Client.PausedAtEndOfFrame += (sender, e) => log.Enqueue("PausedAtEndOfFrame " + e.FrameNumber);
            Client.Pausing += (sender, e) => log.Enqueue("Pausing");
            Client.Paused += (sender, e) => log.Enqueue("Paused");
            Client.Resuming += (sender, e) => log.Enqueue("Resuming");
            Client.Resumed += (sender, e) => log.Enqueue("Resumed");
            Client.Finished += (sender, e) => log.Enqueue($"Finished {e.ScanResult.Result} {e.ScanResult.FramesScanned}");
            return log;
        }
    }
}
