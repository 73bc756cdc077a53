using System;
using System.Linq;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.PropertyAccess;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Detector;
using NORVOLOR.Mustang.Acquisition.StandIn.Ed;
using Xunit;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests.Ed
{
    [Collection("Ed")]
    public class EdDetectorTests
    {
        private static EdNode Node => StandIn.Node<EdNode>();

        /// <summary>
        /// Reads one property and returns its value; Single throws unless exactly one result comes
        /// back.
        /// </summary>
        private static object Read(EdDetector detector, string id) => detector.ReadProperties(new[] { id }).Single().Value;

        [Fact]
        public void XMaxDetectorPublishesReadsAndSetsPresets()
        {
            var detector = Assert.IsType<XMaxDetector>(EdDetectorFactory.Create(EdSession.Shared.Client));
            Assert.Equal("XM-1042", detector.DetectorSerialNo);
            Assert.Equal("P7", detector.PackageId);
            Assert.Equal(41, detector.DetectorTypeId);
            // The signature joins serial number and package id with a dot.
            Assert.Equal("XM-1042.P7", detector.HardwareSignature);
            Assert.Equal(31, detector.FirmwareVersion);
            Assert.True(detector.IsDetectorConnected);
            Assert.Equal(2, detector.NumberOfSegments);

            var published = detector.GetPublishedProperties(false);
            // Each published health reading names the preset that controls it and its category.
            Assert.Contains(published, p => p.PropertyName == "RingNVoltage" && p.AssociatedPresetName == "PresetRingNVoltage" && p.Category == PropertyCategory.Health);
            Assert.Contains(published, p => p.PropertyName == "DetectorTemperature" && p.Category == PropertyCategory.Peltier);
            // Results come back in request order; the unknown id yields a null value flagged as an
            // error instead of an exception.
            var values = detector.ReadProperties(new[] { "FirmwareRevision", "ProcessorVersion", "PeltierPower", "SlideStatistics", "Nonsense" });
            // Firmware and processor versions come back as long, power as double and slide
            // statistics as a string.
            Assert.Equal(new object[] { 31L, 258L, 9.0, "-12 +10", null }, values.Select(v => v.Value));
            // Hex format X4 makes ProcessorVersion 258 display as 0102.
            Assert.Equal("X4", values[1].FormatString);
            Assert.True(values[4].IsError);

            PropertyValueUpdateEventArgs update = null;
            detector.EdDetectorPropertyUpdateEvent += (sender, e) => update = e;
            // The refreshed value arrives through the event, raised before RefreshProperties
            // returns, since the assert follows at once.
            detector.RefreshProperties(new[] { "PeltierVoltage" });
            Assert.Equal(12.0, update.Values.Single().Value);
            // The current limit is compared to six decimal places.
            Assert.Equal(0.45, detector.DetectorCapabilities.ValueLimits["PeltierCurrent"].Min, 6);

            Assert.Equal(-200.0, detector.DetectorCapabilities.PresetLimits["PresetRingNVoltage"].Min);
            // The ring voltage reading follows the preset to -100, and the HV reading becomes
            // -125.
            detector.SetPresetValue("PresetRingNVoltage", -100);
            try
            {
                Assert.Equal(-125.0, Read(detector, "HVVoltage"));
                Assert.Equal(-100.0, Read(detector, "RingNVoltage"));
                // 10 is refused for both presets with InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => detector.SetPresetValue("PresetRingNVoltage", 10));
                Assert.Throws<InvalidOperationException>(() => detector.SetPresetValue("PresetPeltierVoltage", 10));
            }
            finally
            {
                // Restores the ring preset to -110 for later tests.
                detector.SetPresetValue("PresetRingNVoltage", -110);
            }
        }

        [Fact]
        public void DetectorWithoutASerialNumberGivesAnEmptyOne()
        {
            // A null serial number on the node...
            Node.Bag.Set("DetectorProperties/DetectorSerialNumber", null);
            try
            {
                var detector = EdDetectorFactory.Create(EdSession.Shared.Client);
                // ...becomes an empty string, so the signature is only the dot and the package id.
                Assert.Equal((string.Empty, ".P7"), (detector.DetectorSerialNo, detector.HardwareSignature));
            }
            finally
            {
                Node.Bag.Set("DetectorProperties/DetectorSerialNumber", "XM-1042");
            }
        }

        [Fact]
        public void XActDetectorComputesItsReadings()
        {
            // With type XCeed the factory returns an XActDetector, as asserted below.
            Node.Bag.Set("DetectorType", EdDetectorType.XCeed);
            try
            {
                var detector = Assert.IsType<XActDetector>(EdDetectorFactory.Create(EdSession.Shared.Client));
                Assert.Equal(12, detector.FirmwareVersion);
                // With true, the published list includes DetectorArea and
                // ExtendedOperatingModeEnable.
                var published = detector.GetPublishedProperties(true).Select(p => p.PropertyName).ToList();
                Assert.Contains("DetectorArea", published);
                Assert.Contains("ExtendedOperatingModeEnable", published);
                var values = detector.ReadProperties(new[] { "BoardTemperature1", "BoardTemperature2", "PrimaryPower", "SecondaryVoltage", "PackageId" });
                // PrimaryPower is computed, expected as 0.6 × 1.5 = 0.9, where 1.5 is the primary
                // voltage.
                Assert.Equal(new object[] { 35.2, 38.9, 0.6 * 1.5, 1.5, "P7" }, values.Select(v => v.Value));

                // The back voltage preset is reported as a float range, which X-ACT does not read.
                Assert.Equal(-250.0, detector.DetectorCapabilities.PresetLimits["PresetBackVoltage"].Min);
                // The preset is reflected in the PrimaryVoltage reading; setting it back to 1.5
                // keeps PrimaryPower at 0.9 for later runs.
                detector.SetPresetValue("PresetPrimaryVoltage", 2.0);
                Assert.Equal(2.0, Read(detector, "PrimaryVoltage"));
                // The current limit is compared to six decimal places.
                Assert.Equal(1.4, detector.DetectorCapabilities.ValueLimits["PrimaryCurrent"].Max, 6);
                detector.SetPresetValue("PresetPrimaryVoltage", 1.5);
            }
            finally
            {
                Node.Bag.Set("DetectorType", EdDetectorType.XMax);
            }
        }

        [Fact]
        public void AthenaDetectorTakesItsHealthLimitsFromTheDetector()
        {
            Node.Bag.Set("DetectorType", EdDetectorType.Athena);
            try
            {
                var detector = Assert.IsType<AthenaDetector>(EdDetectorFactory.Create(EdSession.Shared.Client));
                // Athena's signature has two more dot-separated parts between serial number and
                // package id.
                Assert.Equal("XM-1042.FB-2.BB-7.P7", detector.HardwareSignature);
                // Athena names keep the DetectorProperties/ prefix for readings and presets alike.
                Assert.Contains(detector.GetPublishedProperties(false), p => p.PropertyName == "DetectorProperties/BackVoltage" && p.AssociatedPresetName == "DetectorProperties/PresetBackVoltage");
                var values = detector.ReadProperties(new[] { "DetectorProperties/BackVoltage", "Athena_PeltierPower", "Athena_RestoreRate", "DetectorProperties/P24V" });
                Assert.Equal(new object[] { -120.0, 9.0, 120.0, 24.0 }, values.Select(v => v.Value));
                // The P24V lower limit is 22.8, below the 24.0 reading.
                Assert.Equal(22.8, detector.DetectorCapabilities.ValueLimits["DetectorProperties/P24V"].Min);

                // The substrate preset is reflected in the reading, then set back to -8.
                detector.SetPresetValue("DetectorProperties/PresetSubstrateVoltage", -5);
                Assert.Equal(-5.0, Read(detector, "DetectorProperties/SubstrateVoltage"));
                detector.SetPresetValue("DetectorProperties/PresetSubstrateVoltage", -8);
            }
            finally
            {
                Node.Bag.Set("DetectorType", EdDetectorType.XMax);
            }
        }
    }
}
