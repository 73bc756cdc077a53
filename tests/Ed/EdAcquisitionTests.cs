using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.StandIn.Ed;
using Xunit;
using static NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.Ed.EdSession;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.Ed
{
    [Collection("Ed")]
    public class EdAcquisitionTests
    {
        /// <summary>
        /// Fetched again on each access; assertions read and write the node's property bag directly
        /// to see what the client actually sent.
        /// </summary>
        private static EdNode Node => StandIn.Node<EdNode>();

        [Fact]
        public void ConnectOpensTheControlChannelAndTheDataStream()
        {
            var session = new EdSession("connect");
            var faulted = false;
            var disconnected = false;
            // Handlers are attached before the run so that any fault or disconnect raised during
            // it is recorded.
            session.Client.Faulted += (sender, e) => faulted = true;
            session.Client.Disconnected += (sender, e) => disconnected = true;

            Assert.Equal(2, session.Client.PropertyBag.GetValue<EdPropertyId, byte>(EdPropertyId.NumberOfSegments));
            Assert.True(session.Client.IsConnected);
            // Segment 1 is configured but disabled, so only segment 0 is waited for; Setup comes
            // from the statically imported EdSession.
            session.Helper.SetupAcquisition(false, false, Setup(0, 0.1), Setup(1, 0.1, enabled: false));
            session.Client.StartAcquisition(EdSynchronizationMode.Internal);
            Assert.True(Wait.Until(() => session.Finished(0)));
            // A server-side disconnect notification must surface as Disconnected and not as
            // Faulted, which the two following asserts check.
            Node.Notify<ISaturnServerNotify>(notify => notify.Disconnected());
            Assert.True(Wait.Until(() => disconnected));
            Assert.False(faulted);
        }

        [Fact]
        public async Task SetupWritesTheSegmentSettings()
        {
            var helper = Shared.Helper;
            // Fields map to Segment_1/... properties, e.g. the second recognition channel's
            // threshold 300 lands in RecognitionChannelThreshold1, 7e-6 in ProtectRestoreOdrTime_s
            // and EdPixelAggregation.Frame in FrameMode.
            var setup = new EdSegmentSetup(1, true, EdPresetTimeMode.RealTime, 2.5, EdEnergyRange.Range10keV, 2e-6, new RecognitionChannel(true, 50e-9, 200), new RecognitionChannel(true, 75e-9, 300),
                new RecognitionChannel(false, 100e-9, 400), 6e-6, 7e-6, 3, true, 2e-6, 1.05, true, 3e-6, EdAcquisitionMode.Map, EdPixelAggregation.Frame, EdOutputStreamOptions.BinnedSpectrum);

            // The two leading flags are written as BufferedDataEnabled and
            // ChannelAggregationEnable, per the first two asserts.
            helper.SetupAcquisition(true, true, Setup(0, 1.0), setup);

            Assert.True(Node.Bag.Get<bool>("BufferedDataEnabled"));
            Assert.True(Node.Bag.Get<bool>("ChannelAggregationEnable"));
            Assert.Equal(EdEnergyRange.Range10keV, Node.Bag.Get<EdEnergyRange>("Segment_1/EnergyRange"));
            Assert.Equal(300u, Node.Bag.Get<uint>("Segment_1/RecognitionChannelThreshold1"));
            Assert.Equal(7e-6, Node.Bag.Get<double>("Segment_1/ProtectRestoreOdrTime_s"));
            Assert.Equal(3, Node.Bag.Get<int>("Segment_1/BalanceFactor"));
            Assert.Equal(EdPixelAggregation.Frame, Node.Bag.Get<EdPixelAggregation>("Segment_1/FrameMode"));

            // The async variant reports a refused setup by returning false instead of throwing;
            // the 40 keV range is refused for segment 0 and its key is the single validation
            // result.
            Assert.False(await helper.SetupAcquisitionAsync(false, false, Setup(0, 3.0, range: EdEnergyRange.Range40keV)));
            Assert.Equal("Segment_0/EnergyRange", Assert.Single(helper.ValidationResults).Key);
            // Nothing of the refused setup is written: the preset time stays 1.0 instead of 3.0.
            Assert.Equal(1.0, Node.Bag.Get<double>("Segment_0/PresetTime_s"));
            // The synchronous variant raises the same refusal as a FaultException carrying a
            // ValidationFault.
            Assert.Throws<FaultException<ValidationFault>>(() => helper.SetupAcquisition(false, false, Setup(0, 3.0, range: EdEnergyRange.Range40keV)));
            // Segment index 2 lies beyond the two segments and is refused with
            // InvalidOperationException, not a validation fault.
            Assert.Throws<InvalidOperationException>(() => helper.SetupAcquisition(false, false, Setup(2, 1.0)));
        }

        [Fact]
        public void SetupSendsOnlyTheValuesThatDiffer()
        {
            // Establishes a baseline so that the next setup differs from it in exactly one value.
            Shared.Helper.SetupAcquisition(false, false, Setup(0, 1.0));
            PropertyPath[] written = null;
            Action<IReadOnlyList<PropertyObjectIdValuePair>> onWritten = pairs => written = pairs.Select(p => p.Path).ToArray();
            // Written reports the pairs the bag receives; the handler is removed in finally so
            // later tests sharing the node see no side effects.
            Node.Bag.Written += onWritten;
            try
            {
                Shared.Helper.SetupAcquisition(false, false, Setup(0, 1.5));
            }
            finally
            {
                Node.Bag.Written -= onWritten;
            }

            // Only the preset time changed, from 1.0 to 1.5, so it is the single path written.
            Assert.Equal(new PropertyPath[] { "Segment_0/PresetTime_s" }, written);
        }

        [Fact]
        public void StartPauseResumeAndStop()
        {
            var session = new EdSession("pause");
            // Preset time mode None is used for a run that the explicit stop below ends.
            Assert.True(session.Helper.StartAcquisition(false, false, EdSynchronizationMode.Internal, Setup(0, 1.0, EdPresetTimeMode.None), Setup(1, 1.0, enabled: false)));
            // A BusyTimeUpdate shows data is flowing before the pause is attempted.
            Assert.True(Wait.Until(() => session.Of(0, EdBufferType.BusyTimeUpdate).Any()));

            Assert.True(session.Helper.TryPauseAcquisition());
            // A second pause, even through the client, returns false while already paused.
            Assert.False(session.Client.TryPauseAcquisition());
            // The first sleep lets records already in flight arrive; the count must then stay
            // fixed over the next 300 ms.
            Thread.Sleep(150);
            var paused = session.Records.Count;
            Thread.Sleep(300);
            Assert.Equal(paused, session.Records.Count);
            // Resuming through the client works although the pause came through the helper.
            Assert.True(session.Client.TryResumeAcquisition());
            Assert.True(Wait.Until(() => session.Records.Count > paused));

            session.Helper.StopAcquisition(EdStopMode.Immediate);
            Assert.True(Wait.Until(() => session.Finished(0)));
            // After the stop neither resume nor pause is accepted.
            Assert.False(session.Helper.TryResumeAcquisition());
            Assert.False(session.Client.TryPauseAcquisition());
            // The disabled segment 1 never reports a start.
            Assert.Empty(session.Of(1, EdBufferType.AcquisitionStarting));
        }

        [Fact]
        public void SpectraFollowTheSettingsOfEachSegment()
        {
            var session = new EdSession("spectra");
            // The trace below treats segment 0's 0.5 s as live time and segment 1's 0.3 s
            // real-time preset as real time.
            session.Helper.SetupAcquisition(false, false, Setup(0, 0.5), Setup(1, 0.3, EdPresetTimeMode.RealTime, EdEnergyRange.Range10keV));
            Assert.True(session.Helper.StartAcquisition(EdSynchronizationMode.Internal));
            Assert.True(Wait.Until(() => session.Finished(0, 1)));

            // 20000 events/s reach each segment; each event takes twice the peaking time of 1 µs.
            var liveFraction = 1 / 1.04;
            // Worked numbers: segment 0 stops at 0.5 s live, so real time is 0.5 × 1.04 = 0.52 s;
            // segment 1 stops at 0.3 s real, so live time is 0.3 / 1.04 ≈ 0.2885 s. The 10 keV
            // range gives segment 1 1000 channels against 2000 for segment 0.
            foreach (var (segment, live_s, real_s, channels) in new[] { (0, 0.5, 0.5 / liveFraction, 2000), (1, 0.3 * liveFraction, 0.3, 1000) })
            {
                var records = session.Records.Where(r => r.Segment == segment).ToList();
                Assert.Equal(EdBufferType.AcquisitionStarting, records.First().Type);
                Assert.Equal(EdBufferType.AcquisitionFinished, records.Last().Type);
                var events = records.Where(r => r.Type == EdBufferType.SpectrumEvents).SelectMany(r => r.Values(BitConverter.ToUInt16, 2)).ToList();
                // Accepted events equal rate times live time, floored: 20000 × 0.5 = 10000 for
                // segment 0; the 1e-6 keeps a product like 9999.9999999 from flooring to 9999.
                Assert.Equal(Math.Floor((20000 * live_s) + 1e-6), events.Count);
                Assert.All(events, channel => Assert.InRange(channel, 0, channels - 1));
                var time = session.Of(segment, EdBufferType.AdjustedTimeUpdate).Single();
                // Times are reported in microseconds and compared to three decimal places.
                Assert.Equal(live_s * 1e6, time.Live_us, 3);
                Assert.Equal(real_s * 1e6, time.Real_us, 3);
                // Rejected events are those arriving in real time but not live time: for segment
                // 0, floor(20000 × 0.52) − 10000 = 10400 − 10000 = 400.
                Assert.Equal(Math.Floor((20000 * real_s) + 1e-6) - events.Count, session.Of(segment, EdBufferType.BusyTimeUpdate).Last().Rejected);
            }
        }

        [Fact]
        public void BinnedAndBufferedOutput()
        {
            var session = new EdSession("output");
            // Binned output sends BinnedSpectrumArray records of 32-bit counts, one count per
            // channel.
            session.Helper.StartAcquisition(false, false, EdSynchronizationMode.Internal, Setup(0, 0.2, output: EdOutputStreamOptions.BinnedSpectrum), Setup(1, 0.2, enabled: false));
            Assert.True(Wait.Until(() => session.Finished(0)));
            var spectra = session.Of(0, EdBufferType.BinnedSpectrumArray).Select(r => r.Values(BitConverter.ToUInt32, 4)).ToList();
            Assert.All(spectra, spectrum => Assert.Equal(2000, spectrum.Length));
            // With a 0.2 s live preset, 20000 × 0.2 = 4000 events must all be counted in some bin;
            // each count is cast to long because Sum has no uint overload.
            Assert.Equal(4000, spectra.Sum(spectrum => spectrum.Sum(count => (long)count)));

            session = new EdSession("buffered");
            // The second flag turns buffered data on, so events come as one BufferedData record
            // instead of SpectrumEvents.
            session.Helper.StartAcquisition(false, true, EdSynchronizationMode.Internal, Setup(0, 0.2), Setup(1, 0.2, enabled: false));
            Assert.True(Wait.Until(() => session.Finished(0)));
            Assert.Empty(session.Of(0, EdBufferType.SpectrumEvents));
            // 8000 bytes are 4000 events of 2 bytes each, the same 16-bit channel size read from
            // SpectrumEvents above.
            Assert.Equal(8000, session.Of(0, EdBufferType.BufferedData).Single().Payload.Length);
            // Clears the buffered-data setting through the shared helper so later tests do not
            // inherit it.
            Shared.Helper.BufferedData = false;
        }

        [Fact]
        public async Task AdcSampleAcquisition()
        {
            var session = new EdSession("adc");
            var setups = new[] { new EdSegmentAdcSampleSetup(0, true, new RecognitionChannel(true, 100e-9, 300), new RecognitionChannel(false, 100e-9, 0), new RecognitionChannel(false, 100e-9, 0)),
                new EdSegmentAdcSampleSetup(1, false, new RecognitionChannel(false, 100e-9, 0), new RecognitionChannel(false, 100e-9, 0), new RecognitionChannel(false, 100e-9, 0)) };
            // Only segment 0 is enabled, with recognition channel 0 at threshold 300, which lands
            // in RecognitionChannelThreshold0.
            session.Helper.SetupAdcSampleAcquisition(setups);
            Assert.Equal(300u, Node.Bag.Get<uint>("Segment_0/RecognitionChannelThreshold0"));

            session.Helper.StartAdcSampleAcquisition(EdAdcSampleSelectMode.Filtered, EdAdcSamplePeriod.Period100ns, 3);

            Assert.True(Wait.Until(() => session.Of(0, EdBufferType.AdcSampleSetComplete).Count() == 3));
            var set = new[] { EdBufferType.AdcSampleSetStarting, EdBufferType.AdcSampleRate, EdBufferType.AdcSampleEvents, EdBufferType.AdcSampleSetComplete };
            // Three sets give exactly twelve records, each set in the order Starting, Rate,
            // Events, Complete, with nothing from the disabled segment.
            Assert.Equal(Enumerable.Repeat(set, 3).SelectMany(s => s), session.Records.Select(r => r.Type));
            // The rate payload is a double; 1e7 samples per second matches the 100 ns period.
            Assert.Equal(1e7, BitConverter.ToDouble(session.Of(0, EdBufferType.AdcSampleRate).First().Payload, 0));
            // Samples are signed 16-bit values; the first set holds 256 of them and their maximum
            // equals the configured threshold of 300.
            var samples = session.Of(0, EdBufferType.AdcSampleEvents).First().Values(BitConverter.ToInt16, 2);
            Assert.Equal(256, samples.Length);
            Assert.Equal(300, samples.Max());

            var tooHigh = new EdSegmentAdcSampleSetup(0, true, new RecognitionChannel(true, 100e-9, 5000), new RecognitionChannel(false, 100e-9, 0), new RecognitionChannel(false, 100e-9, 0));
            // A threshold of 5000 is refused: the async setup returns false and names the
            // offending property.
            Assert.False(await session.Helper.SetupAdcSampleAcquisitionAsync(tooHigh));
            Assert.Contains(session.Helper.ValidationResults, r => r.Key == "Segment_0/RecognitionChannelThreshold0");
        }

        [Fact]
        public void SegmentCountFollowsTheServer()
        {
            // A fresh session's helper must observe the segment count change made on the node.
            var helper = new EdSession("segments").Helper;
            Assert.Equal(2, helper.NumberOfSegments);
            // The change reaches the helper asynchronously, hence the wait; finally restores 2,
            // which other tests assert.
            Node.Bag.Set("NumberOfSegments", (byte)1);
            try
            {
                Assert.True(Wait.Until(() => helper.NumberOfSegments == 1));
                // Segment 1 is now out of range for both setup and monitoring.
                Assert.Throws<InvalidOperationException>(() => helper.SetupAcquisition(false, false, Setup(1, 1.0)));
                Assert.Throws<InvalidOperationException>(() => helper.GetMonitorData(1));
            }
            finally
            {
                Node.Bag.Set("NumberOfSegments", (byte)2);
            }
        }
    }
}
