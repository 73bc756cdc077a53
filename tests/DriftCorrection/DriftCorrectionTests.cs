/*
 * Drives drift correction through SaturnDriftCorrectionControlClient and DriftCorrectionHelper
 * against the DriftCorrectionNode, whose devices are the imaging, FSD and beam control nodes from
 * StandIn. Each test first picks the server's image device with Select or Open, which also drops
 * the sessions of earlier helpers. It then records the client's or the helper's events into
 * concurrent queues and waits on them, because the callbacks arrive on other threads. Node.Drift
 * sets the drift the node works with. The nodes persist across tests, so most tests that change
 * the drift or a bag value put it back at the end. Scan, Pair and Record build the scan objects,
 * bag writes and event logs that the tests share.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Windows;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.SystemManager;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DriftCorrection;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DriftCorrection.Helpers;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSimulator;
using NORVOLOR.Mustang.Acquisition.StandIn.DriftCorrection;
using NORVOLOR.Mustang.Acquisition.StandIn.Fsd;
using NORVOLOR.Mustang.Acquisition.StandIn.Imaging;
using Xunit;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.DriftCorrection
{
    /// <summary>
    /// Drift correction uses the imaging, FSD and beam control nodes as its devices, so it runs
    /// apart from the other collections.
    /// </summary>
    [CollectionDefinition("DriftCorrection", DisableParallelization = true)]
    public class DriftCorrectionCollection
    {
    }

    /// <summary>
    /// Runs in the DriftCorrection collection, which is defined above with parallelization
    /// disabled.
    /// </summary>
    [Collection("DriftCorrection")]
    public class DriftCorrectionTests
    {
        /// <summary>
        /// The track area spans x from -2 to 2 and y from -1 to 1, inside the ±5 limits. Its
        /// corner, -2 and -1, is where the first test's BeamPositioned event reports the beam.
        /// </summary>
        private static readonly ScanAreaVoltages Area = new ScanAreaVoltages(new Rect(-2, -1, 4, 2));

        /// <summary>
        /// A scan area is accepted only inside these limits; an area starting at x = -8 falls
        /// outside them.
        /// </summary>
        private static readonly ScanVoltageLimits Limits = new ScanVoltageLimits(-5, 5);

        private static DriftCorrectionNode Node => StandIn.Node<DriftCorrectionNode>();

        private static ImagingNode Imaging => StandIn.Node<ImagingNode>();

        private static Uri Address => StandIn.AddressOf<ISaturnDriftCorrectionControl>();

        [Fact]
        public void ClientRaisesItsEventsFromTheServersCallbacksAndDataStream()
        {
            Select("imaging_standin");
            // Zero drift makes every offset in the expected log read 0 0.
            Node.Drift = default(Vector);
            Imaging.Bag.Set("Input_0/Enable", true);
            // Counts how many of Input_0 and Input_1 are enabled. Input_0 has just been enabled,
            // so the count is 1 or 2, and the wait expects 8 data packets for each enabled source.
            var sources = Enumerable.Range(0, 2).Count(i => Imaging.Bag.Get<bool>($"Input_{i}/Enable"));
            var client = new SaturnDriftCorrectionControlClient(Address);
            var log = new ConcurrentQueue<string>();
            var packets = new ConcurrentQueue<byte>();
            client.ScanStarted += (sender, e) => log.Enqueue("Started");
            client.ScanFrameStarted += (sender, e) => log.Enqueue($"FrameStarted {e.FrameNumber}");
            client.ScanFrameComplete += (sender, e) => log.Enqueue($"FrameComplete {e.FrameNumber}");
            client.OffsetChanged += (sender, e) => log.Enqueue($"Offset {e.XOffset} {e.YOffset} {e.Chord}");
            client.BeamPositioned += (sender, e) => log.Enqueue($"BeamPositioned {e.BeamLocation.X} {e.BeamLocation.Y}");
            client.ScanFinished += (sender, e) => log.Enqueue($"Finished {e.ScanResult.Result} {e.ScanResult.FramesScanned}");
            client.DriftDataAcquired += (sender, e) => packets.Enqueue(e.SourceId);

            // The voltages go first, then the scan setup, then the start.
            client.SetTrackScanVoltages(Area, Limits);
            client.SetupScan(Scan(8, 4), 2, new Size(1, 1));
            client.StartAcquisition();

            Assert.True(Wait.Until(() => log.Any(l => l.StartsWith("Finished", StringComparison.Ordinal)) && packets.Count == 8 * sources));
            // The chords grow by 4, the line count of Scan(8, 4), with each frame, giving 4 and
            // then 8. The log must hold exactly this order, with the beam positioned after the
            // last frame and before Finished.
            Assert.Equal(new[] { "Started", "FrameStarted 1", "Offset 0 0 4", "FrameComplete 1", "FrameStarted 2", "Offset 0 0 8", "FrameComplete 2", "BeamPositioned -2 -1", "Finished Completed 2" }, log);
        }

        [Fact]
        public void HelperOpensTheDevicesTheServerNames()
        {
            // With imaging_standin selected, the helper builds an ElectronImageDriftHelper and
            // reports the active scan device as the beam control node.
            var helper = Open("imaging_standin");

            Assert.IsType<ElectronImageDriftHelper>(helper.ImageSetupHelper);
            Assert.Equal(100000, helper.ImageSetupHelper.DwellRange.Max);
            // The device list comes back in this order, including fsd_simulator, even though that
            // id alone builds no image helper.
            Assert.Equal(new[] { "imaging_standin", "fsd_standin", "fsd_simulator" }, helper.ImagingDevices.Select(d => d.DeviceId));
            Assert.Equal(StandIn.AddressOf<IBeamControlControl>(), helper.ActiveScanDeviceServiceInformation.Uri);
            Assert.Equal("Scan generator", helper.BeamControlTargetComponentInfo.Name);
        }

        [Fact]
        public void PropertyIdsPassTheDataContractSerializer()
        {
            var serializer = new DataContractSerializer(typeof(DriftCorrectionPropertyId));
            // Round-trips each enum value through its own stream, rewound before the read, so any
            // member the serializer cannot handle fails here.
            foreach (DriftCorrectionPropertyId id in Enum.GetValues(typeof(DriftCorrectionPropertyId)))
            {
                var stream = new MemoryStream();
                serializer.WriteObject(stream, id);
                stream.Position = 0;
                Assert.Equal(id, serializer.ReadObject(stream));
            }
        }

        [Fact]
        public void ChoosingAnImagingDeviceWritesItAndBuildsItsHelper()
        {
            // An empty device id leaves the helper without an image helper.
            var helper = Open(string.Empty);
            var changes = new ConcurrentQueue<string>();
            helper.PropertyChanged += (sender, e) => changes.Enqueue(e.PropertyName);
            Assert.Null(helper.ImageSetupHelper);

            // Assigning the property writes the id to the server and builds an FSD helper.
            // PropertyChanged fires for ImageSetupHelper before ImagingDevice.
            helper.ImagingDevice = "fsd_standin";

            Assert.IsType<FsdDriftHelper>(helper.ImageSetupHelper);
            Assert.Equal("fsd_standin", Node.Bag.Get<string>("ImageDevice"));
            Assert.Equal(new[] { "ImageSetupHelper", "ImagingDevice" }, changes);
            Assert.False(helper.ImageSetupHelper.IsAcquiringDrift);
        }

        [Fact]
        public void ImageSetupHelperFollowsTheServersDeviceByIdAndPrefix()
        {
            var helper = Open(string.Empty);

            // For these ids the helper follows the new name but builds no image helper.
            foreach (var id in new[] { "fsd_simulator", "imaging_elsewhere" })
            {
                Node.Bag.Set("ImageDevice", id);
                Assert.True(Wait.Until(() => helper.ImagingDevice == id));
                Assert.Null(helper.ImageSetupHelper);
            }

            // The upper-case id still yields the electron helper, so the helper matches the id
            // without regard to case.
            Node.Bag.Set("ImageDevice", "IMAGING_STANDIN");
            Assert.True(Wait.Until(() => helper.ImageSetupHelper is ElectronImageDriftHelper));
            var electron = helper.ImageSetupHelper;

            // Assigning the same device in lower case keeps the existing helper instance and does
            // not rewrite the server's value.
            helper.ImagingDevice = "imaging_standin";

            Assert.Same(electron, helper.ImageSetupHelper);
            Assert.Equal("IMAGING_STANDIN", Node.Bag.Get<string>("ImageDevice"));
        }

        [Fact]
        public void HelperFollowsTheActiveScanDevice()
        {
            const string Path = "ActiveScanDeviceServiceInformation";
            var helper = Open(string.Empty);
            var saturn = helper.ActiveScanDeviceServiceInformation;
            var oem = new ServiceInformation("oemsimulator_standin", ServiceCategory.OEMSim, StandIn.AddressOf<IOemSimulatorControl>());
            var changes = new BlockingCollection<ServiceInformation>();
            helper.ActiveScanDeviceChanged += (sender, e) => changes.Add(e.DriftCorrectionDevice);

            // The first write is an equal copy of the current device; because the first event
            // taken must be the OEM one, this copy raises no change.
            Node.Bag.Set(Path, new ServiceInformation(saturn.DeviceId, saturn.ServiceCategoryExt, saturn.Uri));
            Node.Bag.Set(Path, oem);

            Assert.True(changes.TryTake(out var changed, 10000));
            Assert.Equal(oem, changed);
            // While the OEM device is active, both the beam control target and ApplyOffsets throw
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => helper.BeamControlTargetComponentInfo);
            Assert.Throws<InvalidOperationException>(() => helper.ApplyOffsets(new Point(1, 1), default(Vector), new Point(1, 1)));

            // Switching back must raise a change again and restore access to the beam control.
            Node.Bag.Set(Path, saturn);

            Assert.True(changes.TryTake(out changed, 10000));
            Assert.Equal(saturn, changed);
            Assert.Equal("Scan generator", helper.BeamControlTargetComponentInfo.Name);
        }

        [Fact]
        public void TrackingScanSendsTheVoltagesFirstAndNoScanWhenTheyAreRefused()
        {
            var helper = Open(string.Empty);

            helper.SetupTrackingScan(Scan(6, 3), 3, new Size(1, 1), Area, Limits);

            // The node stores the area and limits, and 6 by 3 gives 18 pixels.
            Assert.Equal((Area, Limits, 18), (Node.TrackArea, Node.TrackLimits, Node.Pixels));

            // This area spans x from -8 to -4, below the -5 limit. The server faults and keeps the
            // earlier area and pixel count, so no scan is set up after refused voltages.
            var outside = new ScanAreaVoltages(new Rect(-8, -1, 4, 2));
            Assert.ThrowsAny<FaultException>(() => helper.SetupTrackingScan(Scan(4, 4), 1, new Size(1, 1), outside, Limits));
            Assert.Equal((Area, 18), (Node.TrackArea, Node.Pixels));
        }

        [Fact]
        public void RunWithAnElectronImageDeviceSetsUpTheImagerAndSendsScanImageAndOffsetEvents()
        {
            // Both inputs start enabled, so the check that Input_1 is disabled after the run shows
            // the helper narrowed acquisition to one input.
            Imaging.Bag.SetAll(new[] { Pair("Input_0/Enable", true), Pair("Input_1/Enable", true), Pair("Dwell_Microseconds", 1.0) });
            var helper = Open("imaging_standin");
            var events = Record(helper);
            Node.Drift = new Vector(1, 0);

            helper.SetupTrackingScan(Scan(8, 4), 3, new Size(1, 1), Area, Limits);
            helper.StartAcquisition();

            Assert.True(Wait.Until(() => events.Contains("end 0 Completed") && events.Contains("scan Completed 3")));
            Node.Drift = default(Vector);
            Assert.False(Imaging.Bag.Get<bool>("Input_1/Enable"));
            // Source 0 runs start, then three frames of 32 samples (8 by 4) each, then end.
            var image = new[] { "start 0" }.Concat(Enumerable.Range(1, 3).SelectMany(f => new[] { $"frame 0 {f}", "data 0 32", $"done 0 {f}" })).Concat(new[] { "end 0 Completed" });
            Assert.Equal(image, events.Where(e => !e.StartsWith("scan", StringComparison.Ordinal) && !e.StartsWith("offset", StringComparison.Ordinal)));
            // With a drift of 1 in x, the offset moves by -1 each frame: 0, -1, -2 at chords 4, 8
            // and 12.
            Assert.Equal(new[] { "scan started", "offset 0 0 4", "offset -1 0 8", "offset -2 0 12", "scan Completed 3" }, events.Where(e => e.StartsWith("scan", StringComparison.Ordinal) || e.StartsWith("offset", StringComparison.Ordinal)));
            // Restores Input_1, which the run disabled.
            Imaging.Bag.Set("Input_1/Enable", true);
        }

        [Fact]
        public void RunWithAnFsdDeviceAppliesItsCachedSettingsAndWaitsForEverySource()
        {
            var fsd = StandIn.Node<FsdNode>();
            fsd.Bag.SetAll(Enumerable.Range(0, 3).Select(i => Pair($"Input_{i}/Enable", true)).Append(Pair("MathChannel/Enable", false)));
            var helper = Open("fsd_standin");
            var events = Record(helper);
            var drift = (FsdDriftHelper)helper.ImageSetupHelper;
            // These edits to the cached settings reach the FSD node only when acquisition starts,
            // as the next asserts check.
            drift.FsdDriftProperties.FsdInputs[1].Enable = false;
            drift.FsdDriftProperties.MathChannel.Enable = true;
            drift.FsdDriftProperties.Dwell_us = 1000;

            helper.SetupTrackingScan(Scan(4, 2), 20, new Size(1, 1), Area, Limits);
            helper.StartAcquisition();

            Assert.True(drift.IsAcquiringDrift);
            Assert.Equal((false, true, 1000.0), (fsd.Bag.Get<bool>("Input_1/Enable"), fsd.Bag.Get<bool>("MathChannel/Enable"), fsd.Bag.Get<double>("Dwell_us")));
            Assert.True(Wait.Until(() => !drift.IsAcquiringDrift));
            // Sources 0, 2 and 3 each finish, and 1 does not appear because its input was
            // disabled. Sorting makes the check independent of arrival order.
            Assert.Equal(new[] { "end 0 Completed", "end 2 Completed", "end 3 Completed" }, events.Where(e => e.StartsWith("end", StringComparison.Ordinal)).OrderBy(e => e, StringComparer.Ordinal));
            // Twenty frames of Scan(4, 2) give 20 data events of 8 samples from source 3.
            Assert.Equal(20, events.Count(e => e.StartsWith("data 3 8", StringComparison.Ordinal)));
            fsd.Bag.SetAll(new[] { Pair("Input_1/Enable", true), Pair("MathChannel/Enable", false), Pair("Dwell_us", 1.0) });
        }

        [Fact]
        public void StopEndsTheRunAndStopWithoutARunFaults()
        {
            // A dwell of 1000 µs slows each frame, so the stop lands in the middle of the
            // 100-frame run.
            Imaging.Bag.Set("Dwell_Microseconds", 1000.0);
            var helper = Open("imaging_standin");
            var events = Record(helper);
            helper.SetupTrackingScan(Scan(8, 4), 100, new Size(1, 1), Area, Limits);
            helper.StartAcquisition();
            Assert.True(Wait.Until(() => events.Contains("frame 0 2")));

            helper.StopAcquisition();

            Assert.True(Wait.Until(() => events.Contains("end 0 Stopped") && events.Any(e => e.StartsWith("scan Stopped", StringComparison.Ordinal))));
            Imaging.Bag.Set("Dwell_Microseconds", 1.0);
            // Once the run has ended, a second stop faults.
            Assert.ThrowsAny<FaultException>(() => helper.StopAcquisition());
        }

        [Fact]
        public void OffsetsGoToTheBeamControlAndComeBackFromItAndFromTheDriftServer()
        {
            var helper = Open(string.Empty);
            var offsets = new BlockingCollection<OffsetChangedEventArgs>();
            helper.OffsetChanged += (sender, e) => offsets.Add(e);

            // The reported offset of 1.5, -0.75 matches 1.26 and -0.74 taken to the nearest
            // multiples of 0.5 and 0.25, with chord, position and reason all 0.
            helper.ApplyOffsets(new Point(1.26, -0.74), new Vector(0.1, 0), new Point(0.5, 0.25));

            Assert.True(offsets.TryTake(out var changed, 10000));
            Assert.Equal((1.5, -0.75, 0, 0, 0), (changed.XOffset, changed.YOffset, changed.Chord, changed.PositionInChord, changed.Reason));
            Assert.Equal(new Vector(0.1, 0), helper.CurrentBeamOffsetSettings().Velocity);
            Assert.Equal(new Point(1.5, -0.75), helper.CurrentOffsets().Offset);

            // A drift of 1 in y over a two-frame scan.
            Node.Drift = new Vector(0, 1);
            helper.SetupTrackingScan(Scan(4, 4), 2, new Size(1, 1), Area, Limits);
            helper.StartAcquisition();

            // The first event was already taken, so these are four more, from the beam control and
            // from the drift server.
            Assert.True(Wait.Until(() => offsets.Count == 4));
            Node.Drift = default(Vector);
            // Sorted as strings, each entry is chord and then Y offset.
            Assert.Equal(new[] { "0 -1", "0 0", "4 0", "8 -1" }, offsets.Select(o => $"{o.Chord} {o.YOffset}").OrderBy(o => o, StringComparer.Ordinal));
            // The latest offset ends at 0, -1 after the drift of 1 in y.
            Assert.Equal(new Point(0, -1), helper.CurrentOffsets().Offset);
        }

        [Fact]
        public void ElectronImageDriftHelperWritesItsStoredSetupInOneCollection()
        {
            Imaging.Bag.SetAll(new[] { Pair("Input_0/InputVoltages", new ImagingInputVoltages(2, -2)), Pair("Input_0/Enable", true), Pair("Input_1/Enable", true), Pair("Dwell_Microseconds", 1.0) });
            var helper = new ElectronImageDriftHelper(StandIn.AddressOf<IImagingControl>());
            // Before anything is stored, the helper reads two inputs, a dwell of 1 and input 0 at
            // 2 V from the node.
            Assert.Equal((2, 1.0, 0, 2.0), (helper.NumberOfInputs, helper.Dwell_us, (int)helper.EnabledInputSetup.ImagingIndex, helper.EnabledInputSetup.ImagingInputVoltages.Positive_V));

            helper.StoreImageAcquisitionSetup(5, new ImagingInputSetup(1, true, new ImagingInputVoltages(3, -3)));
            // Applying the stored setup enables only input 1 at 3 V and sets the dwell to 5.
            helper.SetupPropertiesForDrift();

            Assert.Equal((1, 5.0), ((int)helper.EnabledInputSetup.ImagingIndex, Imaging.Bag.Get<double>("Dwell_Microseconds")));
            Assert.Equal((false, true, 3.0), (Imaging.Bag.Get<bool>("Input_0/Enable"), Imaging.Bag.Get<bool>("Input_1/Enable"), Imaging.Bag.Get<ImagingInputVoltages>("Input_1/InputVoltages").Positive_V));
            Assert.True(helper.ValidationResults.IsValid);

            // A 20 V setting fails validation, so applying it faults.
            helper.StoreImageAcquisitionSetup(2, new ImagingInputSetup(0, true, new ImagingInputVoltages(20, -3)));

            Assert.Throws<FaultException<ValidationFault>>(() => helper.SetupPropertiesForDrift());
            Assert.Equal("Input_0/ImageInputVoltageGroup", helper.ValidationResults.Single().Key);
            // Nothing from the refused setup is written: the dwell stays 5 and input 0 stays
            // disabled, so the writes go all or none.
            Assert.Equal((5.0, false), (Imaging.Bag.Get<double>("Dwell_Microseconds"), Imaging.Bag.Get<bool>("Input_0/Enable")));
            // Puts back the imaging node's inputs, dwell and voltages for the later tests.
            Imaging.Bag.SetAll(new[] { Pair("Input_0/Enable", true), Pair("Input_1/Enable", true), Pair("Dwell_Microseconds", 1.0), Pair("Input_1/InputVoltages", new ImagingInputVoltages(1, -1)) });
        }

        /// <summary>
        /// Selects the server's image device. The sessions of earlier helpers are dropped first, so
        /// they no longer follow the server: replacing their image helpers would close clients
        /// they opened, which blocks on Mono.
        /// </summary>
        private static void Select(string imageDevice)
        {
            Node.DisconnectSessions();
            Node.Bag.Set("ImageDevice", imageDevice);
        }

        private static DriftCorrectionHelper Open(string imageDevice)
        {
            Select(imageDevice);
            // Each helper gets its own new client, so the server sees a separate session for every
            // test.
            return new DriftCorrectionHelper(new SaturnDriftCorrectionControlClient(Address));
        }

        /// <summary>
        /// A single rectangle of width by lines, so a frame holds width × lines samples; Scan(8, 4)
        /// gives 32.
        /// </summary>
        private static ScanObjectCollection Scan(int width, int lines) => new ScanObjectCollection(new[] { new ScanObject(new RectangleScanShape(width, lines)) });

        private static CommonData.Saturn.PropertyBag.WriteCollection.PropertyObjectIdValuePair Pair(string path, object value) => new CommonData.Saturn.PropertyBag.WriteCollection.PropertyObjectIdValuePair(path, value);

        /// <summary>
        /// The helper's scan, image and offset events as lines: "scan ...", "offset x y chord",
        /// and "start|frame|data|done|end source value".
        /// </summary>
        private static ConcurrentQueue<string> Record(DriftCorrectionHelper helper)
        {
            var events = new ConcurrentQueue<string>();
            helper.ScanStarted += (sender, e) => events.Enqueue("scan started");
            helper.ScanFinished += (sender, e) => events.Enqueue($"scan {e.ScanResult.Result} {e.ScanResult.FramesScanned}");
            helper.OffsetChanged += (sender, e) => events.Enqueue($"offset {e.XOffset} {e.YOffset} {e.Chord}");
            helper.ImageAcquisitionStarting += (sender, e) => events.Enqueue($"start {e.SourceId}");
            helper.ImageAcquisitionFrameStarting += (sender, e) => events.Enqueue($"frame {e.SourceId} {e.FrameNumber}");
            // Counts the 16-bit samples after the data offset; 64 bytes at offset 0 give 32.
            helper.DataAcquired += (sender, e) => events.Enqueue($"data {e.SourceId} {(e.Data.Length - e.DataOffset) / sizeof(ushort)}");
            helper.ImageAcquisitionFrameComplete += (sender, e) => events.Enqueue($"done {e.SourceId} {e.FrameNumber}");
            helper.ImageAcquisitionFinished += (sender, e) => events.Enqueue($"end {e.SourceId} {e.AcquisitionResult}");
            return events;
        }
    }
}
