using System;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Helper;
using NORVOLOR.Mustang.Acquisition.StandIn.Ed;
using Xunit;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.Ed
{
    [Collection("Ed")]
    public class EdConfigurationTests
    {
        /// <summary>
        /// Both properties read EdSession.Shared again on each use.
        /// </summary>
        private static EdControlClient Client => EdSession.Shared.Client;

        private static EdAcquisitionHelper Helper => EdSession.Shared.Helper;

        [Fact]
        public void CalibrationFiles()
        {
            // Files written through helper and client end up in one store, as the listing below
            // shows.
            Helper.WriteCalibrationData("gain.cal", new byte[] { 1, 2, 3 });
            Client.WriteCalibrationData("offset.cal", new byte[] { 4 });

            Assert.Equal(new[] { "gain.cal", "offset.cal" }, Helper.ListCalibrationFiles());
            Assert.Equal(new byte[] { 1, 2, 3 }, Helper.ReadCalibrationData("gain.cal"));
            Helper.DeleteCalibrationData("gain.cal");
            Client.DeleteCalibrationData("offset.cal");
            Assert.Empty(Client.ListCalibrationFiles());
            // Reading a deleted file yields null instead of throwing, and the connection stays up
            // throughout.
            Assert.Null(Client.ReadCalibrationData("gain.cal"));
            Assert.True(Client.IsConnected);
        }

        [Fact]
        public void DetectorDataSegment()
        {
            var configuration = new EdConfigurationHelper(Client);
            // The store holds 4096 bytes, so valid offsets run from 0 to 4095.
            Assert.Equal(4096u, configuration.GetDetectorDataStorageInfo().CapacityBytes);

            configuration.WriteDetectorData(100, new byte[] { 9, 8, 7 });
            // Three bytes at 4094 reach past the end; the read below returns only the two bytes up
            // to the capacity.
            Client.WriteDetectorData(4094, new byte[] { 1, 2, 3 });

            // Unwritten bytes read as 0: five bytes from 99 cover 99 to 103, with the write at 100
            // to 102 in the middle.
            Assert.Equal(new byte[] { 0, 9, 8, 7, 0 }, configuration.ReadDetectorData(99, 5));
            // Reads are cut at the capacity: 10 requested from 4094 give 2 bytes.
            Assert.Equal(new byte[] { 1, 2 }, Client.ReadDetectorData(4094, 10));
        }

        [Fact]
        public void ConfigurationAndMonitoring()
        {
            var configuration = new EdConfigurationHelper(Client);
            // Component indexes are 0-based: index 1 is named segment 2, and index 2 is out of
            // range with two segments.
            Assert.Equal("ED segment 2", configuration.GetTargetComponentInfo(1).Name);
            Assert.Throws<ArgumentOutOfRangeException>(() => configuration.GetTargetComponentInfo(2));
            configuration.DetectorCableLength = 3.5;
            Assert.Equal(3.5, configuration.DetectorCableLength);
            // 20 exceeds the cable-length maximum of 10 published as a capability and is refused
            // as a validation fault.
            Assert.Throws<FaultException<ValidationFault>>(() => configuration.DetectorCableLength = 20);

            Assert.Equal(23.5, Helper.AmbientTemperature);
            Assert.Equal(0.82, Helper.RampDiagnostic);
            Assert.True(Helper.HasDetectorCurrent);
            Assert.Equal(0.35, Helper.DetectorCurrent);
            // An unavailable reading has its Has flag false and reads as NaN.
            Assert.False(Helper.HasDetectorP24V);
            Assert.True(double.IsNaN(Helper.DetectorP24V));
            Assert.Equal(2, Helper.NumberOfSegments);
            Assert.Equal(121.0, Helper.GetMonitorData(1).RestoreRate_rps);
            // Monitor data is per segment; index 2 is refused like other out-of-range segments.
            Assert.Throws<InvalidOperationException>(() => Helper.GetMonitorData(2));
        }

        [Fact]
        public void AggregationAndSimulationSwitches()
        {
            var helper = new EdSession("switches").Helper;
            // Counts only HardwareSimulatedData change notifications, to check that the server's
            // change reaches this helper.
            var changed = 0;
            ((INotifyPropertyChanged)helper).PropertyChanged += (sender, e) => changed += e.PropertyName == nameof(helper.HardwareSimulatedData) ? 1 : 0;

            Assert.True(helper.DetectorAggregationAvailable);
            Assert.True(helper.DetectorAggregationPrimary);
            Assert.Equal(600.0, helper.DetectorAggregationMaximumPresetTime_s);
            helper.DetectorAggregationEnable = true;
            Assert.True(helper.DetectorAggregationEnable);
            // Read back from the node's bag to show the switch was written to the server, not just
            // kept in the helper.
            Assert.True(StandIn.Node<EdNode>().Bag.Get<bool>("DetectorAggregationEnable"));
            // A separate call that the node records as AggregationConfigured.
            helper.DetectorAggregationConfigured();
            Assert.True(StandIn.Node<EdNode>().AggregationConfigured);
            Assert.True(helper.ChannelAggregationAvailable);
            helper.BufferedData = true;
            Assert.True(helper.BufferedData);
            helper.BufferedData = false;

            Assert.False(helper.HardwareSimulatedData);
            helper.SubstituteHardwareSimulatedDataMode = SubstituteHardwareSimulatedDataMode.Replay;
            Assert.Equal(SubstituteHardwareSimulatedDataMode.Replay, helper.SubstituteHardwareSimulatedDataMode);
            // Turning substitution on makes the server report simulated data, which reaches the
            // helper asynchronously as the first change.
            helper.SubstituteHardwareSimulatedData = true;
            Assert.True(helper.SubstituteHardwareSimulatedData);
            Assert.True(Wait.Until(() => changed == 1));
            Assert.True(helper.HardwareSimulatedData);
            // Turning it off gives the second change; aggregation is then switched off for later
            // tests.
            helper.SubstituteHardwareSimulatedData = false;
            Assert.True(Wait.Until(() => changed == 2));
            helper.DetectorAggregationEnable = false;
            // A negative segment index yields segment 0's preset-time path, per this assertion.
            Assert.Equal("Segment_0/PresetTime_s", (string)EdAcquisitionHelper.CreatePresetTimePropertyPath(-1));
        }

        [Fact]
        public void CapabilitiesAreThoseTheServerPublishes()
        {
            // Limits come from what the server publishes; the ADC sample period has none, so its
            // capability is null.
            var capabilities = new EdCapabilityHelper(Client);
            Assert.NotNull(capabilities.EnabledCapabilities);
            Assert.Equal(3600.0, capabilities.PresetTimeCapabilities.Max);
            Assert.Equal(10.0, capabilities.DetectorCableLengthCapabilities.Max);
            Assert.Equal(4095u, capabilities.RecognitionChannel2ThresholdCapabilities.Max);
            Assert.Equal(100e-6, capabilities.RestoreNonLinearityProtectTimeCapabilities.Max);
            Assert.Null(capabilities.AdcSamplePeriodCapabilities);

            // The cache knows only the two properties fetched for Segment_1.
            var cache = new EdCapabilityCache(Client.PropertyBag);
            cache.FetchCapabilities(new PropertyPath("Segment_1"), EdPropertyId.EnergyRange, EdPropertyId.EdPHAL_DetectorCableLength);
            Assert.True(cache.CheckCapabilityList(EdPropertyId.EnergyRange, EdEnergyRange.Range10keV).IsValid);
            Assert.False(cache.CheckCapabilityList(EdPropertyId.EnergyRange, EdEnergyRange.Range40keV).IsValid);
            // PeakingTime_s was not fetched, yet the check passes and GetCapability returns null,
            // so a missing entry does not make a value invalid.
            Assert.True(cache.CheckCapabilityList(EdPropertyId.PeakingTime_s, 1e-6).IsValid);
            Assert.NotNull(cache.GetCapability(EdPropertyId.EdPHAL_DetectorCableLength));
            Assert.Null(cache.GetCapability(EdPropertyId.PeakingTime_s));
        }
    }
}
