using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Fsd;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd.Helper;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.Imaging;
using NORVOLOR.Mustang.Acquisition.StandIn.Fsd;
using NORVOLOR.Mustang.Common;
using Xunit;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.Fsd
{
    /// <summary>
    /// Tests in one xUnit collection run one after another; here that keeps them from changing the
    /// single FSD node's values at the same time.
    /// </summary>
    [Collection("Fsd")]
    public class FsdTests
    {
        /// <summary>
        /// One client shared by most tests; its client id is "fsd tests".
        /// </summary>
        private static readonly Lazy<FsdControlClient> SharedClient = new Lazy<FsdControlClient>(() => new FsdControlClient(StandIn.AddressOf<IFsdControl>(), "fsd tests"));

        private static FsdControlClient Client => SharedClient.Value;

        /// <summary>
        /// Node gives the test direct access to the server-side object, so tests can change server
        /// values and raise notifications without going through the client.
        /// </summary>
        private static FsdNode Node => StandIn.Node<FsdNode>();

        [Fact]
        public void ConnectOpensDataStreamAndReceivesCallbacks()
        {
            // A separate client with its own id, so its data connection can be found by that id in
            // the node's DataClients.
            var client = new FsdControlClient(StandIn.AddressOf<IFsdControl>(), "fsd connect");
            var changes = new ConcurrentQueue<string>();
            var disconnected = false;
            client.PropertyBag.PropertyChanged += (sender, e) => changes.Enqueue(e.FullPath);
            client.Disconnected += (sender, e) => disconnected = true;

            // The data stream opens in the background after construction, so the test waits until
            // the node lists a data client whose id contains "fsd connect".
            Assert.True(Wait.Until(() => Node.DataClients.Any(id => id.Contains("fsd connect"))));
            Node.Bag.Set("Input_2/AdcCurrent", 5);
            // Calls Disconnected through the server's notify contract; the client reports it as
            // its own Disconnected event.
            Node.Notify<ISaturnServerNotify>(session => session.Disconnected());

            Assert.True(Wait.Until(() => changes.Contains("Input_2/AdcCurrent") && disconnected));
        }

        [Fact]
        public void ContinuousAcquisitionWritesItsSettingsAndSendsImagesOfEveryInputAndTheMathChannel()
        {
            // Input 1 has gain 2 and input 2 numerator 0. With math denominator 3, the test
            // expects the math channel to equal input 0, since (1·p + 1·2p + 0) / 3 = p.
            SetInputs(gains: new[] { 1.0, 2.0, 1.0 }, numerators: new sbyte[] { 1, 1, 0 });
            Node.Bag.Set("MathChannel/Enable", true);
            Node.Bag.Set("MathChannel/Denominator", 3);
            // A simulated 4×2 image has 8 pixels per frame, which is why each frame in the
            // expected events below carries "data 8".
            using (var helper = new FsdAcquisitionHelper(Client) { HardwareSimulatedData = true, SimulatedWidth = 4, SimulatedHeight = 2 })
            {
                var events = new ImageEvents(helper);
                helper.StartAcquisition();
                // Waits until all four sources have ended: inputs 0 to 2 and the math channel as
                // source 3.
                Assert.True(events.Ended(4));

                // Starting the acquisition wrote continuous mode, separate synchronization and the
                // simulated width to the server.
                Assert.Equal(FsdAcquisitionMode.Cont, Node.Bag.Get<FsdAcquisitionMode>("AcquisitionMode"));
                Assert.Equal(FsdSynchronizationMode.Separate, Node.Bag.Get<FsdSynchronizationMode>("SynchronizationMode"));
                Assert.Equal((ushort)4, Node.Bag.Get<ushort>("SimulatedWidth"));
                Assert.Equal(AcquisitionStates.None, helper.AcquisitionState);
                // With the node's two frames, every source sees start, then two frames of 8 values
                // each, then Completed. The helper's state is back to None afterwards.
                var expected = new[] { "start", "frame 1", "data 8", "done 1", "frame 2", "data 8", "done 2", "end Completed" };
                Assert.All(new byte[] { 0, 1, 2, 3 }, source => Assert.Equal(expected, events.Of(source)));
                Assert.Equal(events.Pixels[0].Select(p => 2 * p), events.Pixels[1].Select(p => (int)p));
                Assert.Equal(events.Pixels[0], events.Pixels[3]);

                // 100 frames at a dwell of 2000 keep the second run going long enough to pause,
                // resume and stop it while it is still acquiring.
                Node.Frames = 100;
                Node.Bag.Set("Dwell_us", 2000);
                events = new ImageEvents(helper);
                helper.StartAcquisition();
                Assert.Equal(AcquisitionStates.Acquiring, helper.AcquisitionState);
                Assert.True(helper.TryPauseAcquisition());
                Assert.True(helper.TryResumeAcquisition());
                helper.StopAcquisition();
                // A second stop on an acquisition that is already stopping must not throw.
                helper.StopAcquisition();
                Assert.True(events.Ended(4));
                // A stopped run ends with "end Stopped" instead of Completed; source 3 is the math
                // channel.
                Assert.Equal("end Stopped", events.Of(3).Last());
                // Puts the frame count back to 2, which the first half of this test and later runs
                // expect.
                Node.Frames = 2;
            }

            Node.Bag.Set("MathChannel/Enable", false);
            Node.Bag.Set("Dwell_us", 1);
        }

        [Fact]
        public void DetectorModelFollowsTheServerBothWays()
        {
            SetInputs(gains: new[] { 1.0, 1.0, 1.0 }, numerators: new sbyte[] { 1, 1, 1 });
            Node.Bag.Set("AcquisitionMode", FsdAcquisitionMode.SinglePixel);
            Node.Bag.Set("AdcCaptureTriggerSource", FsdAdcCaptureTriggerSource.External);
            // The helper reads the server's values when it is built, so the asserts below compare
            // it against the bag as SetInputs and the two Set calls left it.
            using (var detector = new FsdDetectorHelper(Client))
            {
                Assert.Equal(3, detector.InputArray.Length);
                Assert.Equal("Top", detector.InputArray[2].Location.Name);
                Assert.Equal(Node.Bag.Get<double>("Dwell_us"), detector.Dwell_us);
                Assert.Equal((FsdAcquisitionMode.SinglePixel, FsdAdcCaptureTriggerSource.External), (detector.AcquisitionMode, detector.AdcCaptureTriggerSource));

                // The six model writes are checked on the server through Input_1/Gain,
                // Dwell_Time_µs and AcqMode, which hold the values set through DigitalGain,
                // Dwell_us and AcquisitionMode.
                detector.InputArray[1].DigitalGain = 2.5;
                detector.InputArray[1].Invert = true;
                detector.MathChannel.Denominator = 4;
                detector.Dwell_us = 4;
                detector.AcquisitionMode = FsdAcquisitionMode.Cont;
                detector.AdcCaptureTriggerSource = FsdAdcCaptureTriggerSource.Internal;
                Assert.Equal(2.5, Node.Bag.Get<double>("Input_1/Gain"));
                Assert.True(Node.Bag.Get<bool>("Input_1/Invert"));
                Assert.Equal((ushort)4, Node.Bag.Get<ushort>("MathChannel/Denominator"));
                Assert.Equal(4.0, Node.Bag.Get<double>("Dwell_Time_µs"));
                Assert.Equal(FsdAcquisitionMode.Cont, Node.Bag.Get<FsdAcquisitionMode>("AcqMode"));
                Assert.Equal(FsdAdcCaptureTriggerSource.Internal, Node.Bag.Get<FsdAdcCaptureTriggerSource>("AdcCaptureTriggerSource"));

                // The server-side Input_2/Dc_Offset shows up in the model as
                // InputArray[2].Pedestal, and AcquisitionStateFlags as AcquisitionState. The model
                // takes these changes asynchronously.
                Node.Bag.Set("Input_2/Dc_Offset", 9);
                Node.Bag.Set("MathChannel/Enable", true);
                Node.Bag.Set("AcqMode", FsdAcquisitionMode.SinglePixel);
                Node.Bag.Set("AcquisitionStateFlags", AcquisitionStates.Acquiring);
                Assert.True(Wait.Until(() => detector.InputArray[2].Pedestal == 9 && detector.MathChannel.Enable && detector.AcquisitionMode == FsdAcquisitionMode.SinglePixel && detector.AcquisitionState == AcquisitionStates.Acquiring));

                // Server changes are not written back: older values would land over newer ones.
                foreach (var gain in new[] { 11.0, 12.0, 13.0, 14.0, 15.0 })
                {
                    Node.Bag.Set("Input_0/DigitalGain", gain);
                }

                // Wait.Until returning false means the value never left 15 during the whole wait,
                // so no older gain was written back over it.
                Assert.False(Wait.Until(() => Node.Bag.Get<double>("Input_0/DigitalGain") != 15, 1500));

                Node.Bag.Set("Input_0/Adc_Sum", 77);
                Node.Bag.Set("Input_0/AdcCurrent", 8);
                // The fetch calls read the server's Adc_Sum and AdcCurrent into input 0.
                detector.FetchAdcSum(detector.InputArray[0]);
                detector.FetchAdcCurrent(detector.InputArray[0]);
                Assert.Equal((77, 8u), (detector.InputArray[0].AdcSum, detector.InputArray[0].AdcCurrent));
            }

            // Puts back the server values this test changed, for later tests.
            Node.Bag.Set("AcquisitionState", AcquisitionStates.None);
            Node.Bag.Set("AcqMode", FsdAcquisitionMode.Cont);
            Node.Bag.Set("MathChannel/Enable", false);
            Node.Bag.Set("Dwell_us", 1);
        }

        [Fact]
        public void AServerChangeTheModelCannotTakeDoesNotStopLaterClientChanges()
        {
            // Input_3 exists only on the server; the model holds three inputs, so it cannot take a
            // change to this path.
            Node.Bag.Add("Input_3/Enable", true);
            using (var detector = new FsdDetectorHelper(Client))
            {
                var seen = false;
                Client.PropertyBag.PropertyChanged += (sender, e) => seen |= e.FullPath == "Input_3/Enable";
                Node.Bag.Set("Input_3/Enable", false);
                Assert.True(Wait.Until(() => seen));
                // After the change arrives, the pause lets the helper finish handling it before
                // the client write, which must still reach the server.
                Thread.Sleep(200);
                detector.Dwell_us = 5;
                Assert.Equal(5.0, Node.Bag.Get<double>("Dwell_us"));
            }

            // Removing the root path Input_3 drops the entry added above.
            Node.Bag.Remove("Input_3");
            Node.Bag.Set("Dwell_us", 1);
        }

        [Fact]
        public void AServerChangeOfInputTenReachesInputTen()
        {
            // Adds inputs 3 to 10, each with every per-input property, so that with AllowedInputs
            // at 11 the model holds 11 inputs.
            for (var i = 3; i < 11; i++)
            {
                foreach (var (name, value) in new (string, object)[] { ("SensorLocation", new SensorLocation()), ("DigitalGain", 1.0), ("Gain", 1.0), ("Enable", true), ("Invert", false), ("Numerator", (sbyte)1), ("Pedestal", (ushort)0), ("AdcSum", 0), ("AdcCurrent", 0u) })
                {
                    Node.Bag.Add($"Input_{i}/{name}", value);
                }
            }

            Node.Bag.Set("AllowedInputs", 11);
            SetInputs(gains: new[] { 1.0, 1.0, 1.0 }, numerators: new sbyte[] { 1, 1, 1 });
            try
            {
                using (var detector = new FsdDetectorHelper(Client))
                {
                    Node.Bag.Set("Input_10/DigitalGain", 7.0);
                    // Input 10 gets the new gain while input 1 keeps 1.0, so the change is matched
                    // by the full index and not by the prefix Input_1 that Input_10 begins with.
                    Assert.True(Wait.Until(() => detector.InputArray[10].DigitalGain == 7));
                    Assert.Equal(1.0, detector.InputArray[1].DigitalGain);
                }
            }
            finally
            {
                // Runs even when the test fails: puts back three inputs and removes inputs 3 to
                // 10, as Range(3, 8) counts 3 through 10.
                Node.Bag.Set("AllowedInputs", 3);
                Enumerable.Range(3, 8).ToList().ForEach(i => Node.Bag.Remove($"Input_{i}"));
            }
        }

        [Fact]
        public void SinglePixelSumsFollowTheGainsAndOffsetsGiven()
        {
            using (var helper = new FsdSinglePixelAcquisitionHelper(Client))
            {
                var finished = new ConcurrentQueue<SaturnAcquisitionResultEventArgs>();
                helper.AcquisitionFinished += (sender, e) => finished.Enqueue(e);
                Assert.Equal(3, helper.NumberOfInputs);
                // Dwell 10, with gain 2 on input 1 and offset 7 on input 2. A successful setup
                // writes these to DigitalGain and Pedestal.
                Assert.True(helper.SetupAcquisition(10, new[] { new InputGainAndOffset(0, 1, 0), new InputGainAndOffset(1, 2, 0), new InputGainAndOffset(2, 1, 7) }));
                Assert.Equal(2.0, Node.Bag.Get<double>("Input_1/DigitalGain"));
                Assert.Equal((ushort)7, Node.Bag.Get<ushort>("Input_2/Pedestal"));

                Assert.True(helper.StartSinglePixelAcquisition());
                Assert.True(Wait.Until(() => finished.Any()));

                Assert.Equal(AcquisitionResult.Completed, finished.Single().AcquisitionResult);
                var sums = helper.AcquiredPixelValues;
                Assert.True(sums[0] > 0);
                // With input 0's sum as s, the expected sums are s, 2s and s + 7: the gain scales
                // the sum and the offset adds to it.
                Assert.Equal(new[] { sums[0], 2 * sums[0], sums[0] + 7 }, sums);
                Assert.False(helper.IsServerAcquiring);

                // Offset 5000 is above the pedestal maximum of 4095 read in
                // CapabilityHelperReadsTheServersCapabilities, and gain 1000 is refused as well.
                // Setup returns false with two validation results, and the earlier offset of 7
                // stays on the server.
                Assert.False(helper.SetupAcquisition(10, new[] { new InputGainAndOffset(0, 1000, 0), new InputGainAndOffset(1, 1, 0), new InputGainAndOffset(2, 1, 5000) }));
                Assert.Equal(2, helper.ValidationResults.Count());
                Assert.Equal(7u, Node.Bag.Get<uint>("Input_2/Dc_Offset"));
            }

            // Restores continuous mode and the dwell, which the single-pixel setup changed, for
            // later tests.
            Node.Bag.Set("AcqMode", FsdAcquisitionMode.Cont);
            Node.Bag.Set("Dwell_us", 1);
        }

        [Fact]
        public void SinglePixelRefusesBadSetupsAndAStartWhileAcquiring()
        {
            using (var helper = new FsdSinglePixelAcquisitionHelper(Client))
            {
                // One entry for three inputs throws ArgumentException; an entry for input 3, which
                // does not exist, throws InvalidOperationException.
                Assert.Throws<ArgumentException>(() => helper.SetupAcquisition(10, new[] { new InputGainAndOffset(0, 1, 0) }));
                Assert.Throws<InvalidOperationException>(() => helper.SetupAcquisition(10, new[] { new InputGainAndOffset(0, 1, 0), new InputGainAndOffset(1, 1, 0), new InputGainAndOffset(3, 1, 0) }));

                // A start is refused while the server reports Acquiring. The flag is cleared again
                // so later tests can start.
                Node.Bag.Set("AcquisitionStateFlags", AcquisitionStates.Acquiring);
                Assert.Throws<InvalidOperationException>(() => helper.StartSinglePixelAcquisition());
                Node.Bag.Set("AcquisitionStateFlags", AcquisitionStates.None);
            }
        }

        [Fact]
        public void CapabilityHelperReadsTheServersCapabilities()
        {
            using (var capabilities = new FsdCapabilityHelper(Client))
            {
                Assert.Equal(3, capabilities.AllowedNumberOfInputs);
                Assert.Equal(100000, capabilities.AllowedDwell_us.Max);
                Assert.Equal(0.1, capabilities.AllowedDigitalGain.Min);
                Assert.Equal(4095u, capabilities.AllowedPedestal.Max);
                Assert.Equal(ushort.MaxValue, capabilities.AllowedPixelValue.Max);
            }
        }

        [Fact]
        public void InputsAndMathChannelCloneAsSnapshots()
        {
            using (var detector = new FsdDetectorHelper(Client))
            {
                var input = detector.InputArray[0];
                // A clone through the generic interface is a separate object that carries the same
                // root path, gain and location.
                var copy = ((ICloneable<IFsdInput>)input).Clone();
                var raised = new ConcurrentQueue<string>();
                copy.PropertyChanged += (sender, e) => raised.Enqueue(e.PropertyName);

                Assert.NotSame(input, copy);
                Assert.Equal((input.RootPath, input.DigitalGain, input.Location), (copy.RootPath, copy.DigitalGain, copy.Location));
                copy.DigitalGain = input.DigitalGain;
                // Setting the value it already holds raises nothing, and a new value raises
                // exactly one DigitalGain change. The clone's change does not reach the server.
                copy.DigitalGain = input.DigitalGain + 1;
                Assert.Equal(new[] { "DigitalGain" }, raised);
                Assert.Equal(input.DigitalGain, Node.Bag.Get<double>("Input_0/DigitalGain"));
                // The non-generic ICloneable also gives back an IFsdInput.
                Assert.IsAssignableFrom<IFsdInput>(((ICloneable)input).Clone());

                var math = detector.MathChannel.Clone();
                // Changing the clone's denominator leaves the helper's own math channel unchanged,
                // while the clone keeps its root path.
                math.Denominator = (ushort)(detector.MathChannel.Denominator + 1);
                Assert.NotEqual(detector.MathChannel.Denominator, math.Denominator);
                Assert.Equal(detector.MathChannel.RootPath, ((IFsdMathChannel)((ICloneable)math).Clone()).RootPath);
            }
        }

        /// <summary>
        /// Writes each input's gain and numerator, a zero pedestal, no inversion and enabled, as
        /// one SetAll per input. The length of gains sets how many inputs are written.
        /// </summary>
        private static void SetInputs(double[] gains, sbyte[] numerators)
        {
            for (var i = 0; i < gains.Length; i++)
            {
                Node.Bag.SetAll(new[] { Pair($"Input_{i}/DigitalGain", gains[i]), Pair($"Input_{i}/Numerator", numerators[i]), Pair($"Input_{i}/Pedestal", 0), Pair($"Input_{i}/Invert", false), Pair($"Input_{i}/Enable", true) });
            }
        }

        private static CommonData.Saturn.PropertyBag.WriteCollection.PropertyObjectIdValuePair Pair(string path, object value) => new CommonData.Saturn.PropertyBag.WriteCollection.PropertyObjectIdValuePair(path, value);
    }
}
