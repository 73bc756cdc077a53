// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Athena;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Slide;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.Monitoring;
using NORVOLOR.Mustang.Acquisition.StandIn.Core;

namespace NORVOLOR.Mustang.Acquisition.StandIn.Ed
{
    /// <summary>
    /// An ED box with two detector segments. Its bag holds the acquisition settings of each
    /// segment (Segment_i/) with their capabilities, the monitoring and switch values, and the
    /// properties of one attached detector under DetectorProperties/ (the readings of X-ACT, X-Max
    /// and Athena detectors side by side; DetectorType says which one is attached). A bias reading
    /// follows its preset. Calibration files and the detector data segment are kept in memory.
    /// </summary>
    public sealed class EdNode : Node
    {
        public const int NumberOfSegments = 2;

        /// <summary>
        /// Photons per second that reach each segment.
        /// </summary>
        public const double InputCountRate_cps = 20000;

        private const string Detector = "DetectorProperties/";
        private readonly Dictionary<string, byte[]> calibrationFiles = new Dictionary<string, byte[]>();

        public EdNode()
        {
            this.Bag.Add(nameof(EdPropertyId.NumberOfSegments), (byte)NumberOfSegments);
            this.Bag.Add(nameof(EdPropertyId.EdPHAL_NumberOfSegments), (byte)NumberOfSegments);
            this.Bag.Add(nameof(EdPropertyId.EdPHAL_DetectorCableLength), 2.0, new CapabilityRange<double>(0.5, 10.0), "m");
            this.Bag.Add(nameof(AcquisitionPropertyId.BufferedDataEnabled), false);
            this.Bag.Add(nameof(EdPropertyId.ChannelAggregationAvailable), true);
            this.Bag.Add(nameof(EdPropertyId.ChannelAggregationEnable), false);
            this.Bag.Add(nameof(EdPropertyId.DetectorAggregationAvailable), true);
            this.Bag.Add(nameof(EdPropertyId.DetectorAggregationEnable), false);
            this.Bag.Add(nameof(EdPropertyId.DetectorAggregationPrimary), true);
            this.Bag.Add(nameof(EdPropertyId.DetectorAggregationMaximumPresetTime_s), 600.0, units: "s");
            this.Bag.AddCommand(nameof(EdPropertyId.DetectorAggregationConfigured), parameter => this.AggregationConfigured = true);
            this.Bag.Add(nameof(EdPropertyId.AmbientTemperature), new MonitoredItemInfo(23.5), units: "°C");
            this.Bag.Add(nameof(EdPropertyId.RampDiagnostic), new MonitoredItemInfo(0.82));
            this.Bag.Add(nameof(EdPropertyId.DetectorCurrent), new MonitoredItemInfo(0.35), units: "A");
            this.Bag.Add(nameof(AcquisitionPropertyId.HardwareSimulatedDataEnabled), false);
            this.Bag.Add(nameof(AcquisitionPropertyId.SubstituteHardwareSimulatedData), false);
            this.Bag.Add(nameof(AcquisitionPropertyId.SubstituteHardwareSimulatedDataMode), SubstituteHardwareSimulatedDataMode.Synthetic);
            this.Bag.Add(nameof(EdPropertyId.DetectorType), EdDetectorType.XMax);
            for (var segment = 0; segment < NumberOfSegments; segment++)
            {
                this.AddSegment(segment);
            }

            this.AddDetector();
            this.Bag.Written += this.OnWritten;
        }

        /// <summary>
        /// Whether a client has told the box that detector aggregation is configured.
        /// </summary>
        public bool AggregationConfigured { get; private set; }

        /// <summary>
        /// The detector data segment.
        /// </summary>
        public byte[] DetectorData { get; } = new byte[4096];

        public DetectorDataStorageInfo DetectorDataStorageInfo => new DetectorDataStorageInfo((uint)this.DetectorData.Length);

        public Collection<string> ListCalibrationFiles()
        {
            lock (this.calibrationFiles)
            {
                return new Collection<string>(this.calibrationFiles.Keys.OrderBy(name => name, StringComparer.Ordinal).ToList());
            }
        }

        /// <summary>
        /// The file's contents, or null when there is no such file.
        /// </summary>
        public byte[] ReadCalibrationFile(string fileName)
        {
            lock (this.calibrationFiles)
            {
                return this.calibrationFiles.TryGetValue(fileName ?? string.Empty, out var data) ? (byte[])data.Clone() : null;
            }
        }

        public void WriteCalibrationFile(string fileName, byte[] data)
        {
            lock (this.calibrationFiles)
            {
                this.calibrationFiles[fileName] = (byte[])(data ?? new byte[0]).Clone();
            }
        }

        public void DeleteCalibrationFile(string fileName)
        {
            lock (this.calibrationFiles)
            {
                this.calibrationFiles.Remove(fileName ?? string.Empty);
            }
        }

        private void AddSegment(int segment)
        {
            var path = "Segment_" + segment + "/";
            this.Bag.AddNode("Segment_" + segment);
            this.Bag.Add(path + EdPropertyId.Enable, segment == 0, new CapabilityBool());
            this.Bag.Add(path + EdPropertyId.AcquisitionMode, EdAcquisitionMode.Spectrum, CapabilityList<EdAcquisitionMode>.CreateFromEnum());
            this.Bag.Add(path + EdPropertyId.PresetTimeMode, EdPresetTimeMode.LiveTime, CapabilityList<EdPresetTimeMode>.CreateFromEnum());
            this.Bag.Add(path + EdPropertyId.PresetTime_s, 1.0, new CapabilitySteppedRange<double>(0.01, 3600, 0.01), "s");
            this.Bag.Add(path + EdPropertyId.EnergyRange, EdEnergyRange.Range20keV, new CapabilityList<EdEnergyRange>(new[] { EdEnergyRange.Range10keV, EdEnergyRange.Range20keV }));
            this.Bag.Add(path + EdPropertyId.PeakingTime_s, 1e-6, new CapabilitySteppedRange<double>(0.1e-6, 10e-6, 0.1e-6), "s");
            for (var channel = 0; channel < 3; channel++)
            {
                this.Bag.Add(path + "RecognitionChannelEnable" + channel, channel == 0);
                this.Bag.Add(path + "RecognitionChannelLength" + channel + "_s", 100e-9 * (channel + 1), new CapabilitySteppedRange<double>(25e-9, 2e-6, 25e-9), "s");
                this.Bag.Add(path + "RecognitionChannelThreshold" + channel, 100u, new CapabilityRange<uint>(0, 4095));
            }

            this.Bag.Add(path + EdPropertyId.ProtectRestoreRcTime_s, 5e-6, new CapabilitySteppedRange<double>(0, 100e-6, 1e-6), "s");
            this.Bag.Add(path + EdPropertyId.ProtectRestoreOdrTime_s, 5e-6, new CapabilitySteppedRange<double>(0, 100e-6, 1e-6), "s");
            this.Bag.Add(path + EdPropertyId.BalanceFactor, 4);
            this.Bag.Add(path + EdPropertyId.SlaveMode, false);
            this.Bag.Add(path + EdPropertyId.SettlingTime_s, 1e-6, new CapabilitySteppedRange<double>(0, 50e-6, 0.5e-6), "s");
            this.Bag.Add(path + EdPropertyId.DigitalGain, 1.0, new CapabilityRange<double>(0.9, 1.1));
            this.Bag.Add(path + EdPropertyId.RecognitionWidthEnable, false);
            this.Bag.Add(path + EdPropertyId.RecognitionWidthLimit_s, 1e-6, new CapabilitySteppedRange<double>(0, 10e-6, 0.1e-6), "s");
            this.Bag.Add(path + EdPropertyId.FrameMode, EdPixelAggregation.None, CapabilityList<EdPixelAggregation>.CreateFromEnum());
            this.Bag.Add(path + EdPropertyId.OutputStreamMode, EdOutputStreamOptions.Events, CapabilityList<EdOutputStreamOptions>.CreateFromEnum());
            this.Bag.Add(path + EdPropertyId.EdPHAL_TargetComponentInfo, new TargetComponentInfo("ED segment " + (segment + 1)));
            this.Bag.Add(path + EdPropertyId.EdMonitorData, new EdMonitorData(120.0 + segment));
        }

        private void AddDetector()
        {
            this.Bag.AddNode("DetectorProperties");
            this.Bag.Add(Detector + "DetectorSerialNumber", "XM-1042");
            this.Bag.Add(Detector + "DetectorPackageId", "P7");
            this.Bag.Add(Detector + "DetectorTypeId", "\"41\"");
            this.Bag.Add(Detector + "DetectorArea", 80.0, new CapabilityRange<double>(0, 170), "mm²", formatString: "f0");
            this.Bag.Add(Detector + "ElectronicsId", "E-3");
            this.Bag.Add(Detector + "OperatingState", "Operating");
            this.Bag.Add(Detector + "VacuumState", "Vacuum");
            this.Bag.Add(Detector + "OperatingMode", "Normal");
            this.Bag.Add(Detector + "Windowless", false);

            // Bias presets and their readings, which follow the presets.
            this.Voltage("BackVoltage", -120f, -200);
            this.Voltage("Ring1Voltage", -20f, -50);
            this.Voltage("RingNVoltage", -110f, -200);
            this.Voltage("SubstrateVoltage", -8f, -20);
            this.Voltage("HVVoltage", -135f, null);
            this.Bag.Add(Detector + "PresetDetectorTemperature", -35f, new CapabilityRange<float>(-50, 0), "°C", formatString: "f1");
            this.Bag.Add(Detector + "DetectorTemperature", -35.0, units: "°C", formatString: "f1");
            this.Bag.Add(Detector + "PresetSensorTemperature", -30f, new CapabilityRange<float>(-60, 20), "°C", formatString: "f1");
            this.Bag.Add(Detector + "SensorTemperature", -30.0, units: "°C", formatString: "f1");
            this.Bag.Add(Detector + "PresetPeltierVoltage", 12f, units: "V");
            this.Bag.Add(Detector + "PeltierVoltage", 12.0, units: "V", formatString: "f2");
            this.Bag.Add(Detector + "PeltierCurrent", 0.75, units: "A", formatString: "f3");

            // X-ACT stages.
            foreach (var stage in new[] { "Primary", "Secondary" })
            {
                var temperature = stage == "Primary" ? -25.0 : 10.0;
                this.Bag.Add(Detector + "Preset" + stage + "Temperature", temperature, new CapabilityRange<double>(stage == "Primary" ? -40 : 0, 30), "°C");
                this.Bag.Add(Detector + stage + "Temperature", temperature, units: "°C", formatString: "f1");
                this.Bag.Add(Detector + "Preset" + stage + "Voltage", 1.5, new CapabilityRange<double>(0, 3), "V");
                this.Bag.Add(Detector + stage + "Voltage", 1.5, units: "V", formatString: "f2");
                this.Bag.Add(Detector + stage + "Current", 0.6, units: "A", formatString: "f3");
            }

            foreach (var offset in new[] { "BackVoltageOffset", "Ring1VoltageOffset", "RingNVoltageOffset", "SubstrateVoltageOffset", "HVVoltageOffset" })
            {
                this.Bag.Add(Detector + offset, 0.0, units: "V");
            }

            this.Bag.Add(Detector + "BoardTemperature", new[] { 35.2, 38.9 }, units: "°C", formatString: "f1");
            this.Bag.Add(Detector + "ExtendedOperatingModeEnable", false);
            this.Bag.Add(Detector + "Pressure", 1e-5, units: "mbar", formatString: "e2");
            this.Bag.Add(Detector + "PressureSensorEnable", true);
            this.Bag.Add(Detector + "RestoreRate", 120.0, units: "rps");
            this.Bag.Add(Detector + "SoftwareVersion", (ushort)12);

            // Identity and state of the X-Max and Athena electronics.
            this.Bag.Add(Detector + "FirmwareRevision", (ushort)31);
            this.Bag.Add(Detector + "FirmwareVersion", (ushort)5);
            this.Bag.Add(Detector + "HardwareRevision", (ushort)4);
            this.Bag.Add(Detector + "FrontBoardHardwareRevision", (ushort)3);
            this.Bag.Add(Detector + "ProcessorId", 0x2A11u);
            this.Bag.Add(Detector + "ProcessorVersion", (ushort)0x0102);
            this.Bag.Add(Detector + "ShutdownFlags", 0u);
            this.Bag.Add(Detector + "ShutdownReasons", "None");
            this.Bag.Add(Detector + "PostResult", 0);
            this.Bag.Add(Detector + "PostResultExplanation", "Passed");
            this.Bag.Add(Detector + "FrontBoardId", "FB-2");
            this.Bag.Add(Detector + "BackBoardId", "BB-7");
            this.Bag.Add(Detector + "MultiDetectorPositionInterlockType1InclusionMode", InterlockInclusionMode.Inclusion_Unknown);
            this.Bag.Add(Detector + "SlideStatistics", new SlideStatistics(12, 10));
            this.Bag.Add(Detector + "SlidePositionState", "In");
            this.Bag.Add(Detector + "SlideActivity", "Idle");

            // Supplies and board temperatures.
            var readings = new Dictionary<string, double>
            {
                ["N24VVoltage"] = -24.0, ["P24VVoltage"] = 24.0, ["P2V5RefVoltage"] = 2.5, ["N24V"] = -24.0, ["P24V"] = 24.0,
                ["N24VUnregulated"] = -25.5, ["P24VUnregulated"] = 25.5, ["N5V"] = -5.0, ["P5V"] = 5.0, ["P5VA"] = 5.0,
                ["FrontBoardP2V5Ref"] = 2.5, ["SlideP2V5Ref"] = 2.5, ["SlideP24V"] = 24.0, ["SlideP5V"] = 5.0, ["SlideP11V"] = 11.0,
                ["SlideCurrent"] = 0.0, ["FrontBoardP3V3"] = 3.3, ["IsolatedN10V"] = -10.0, ["IsolatedN6V"] = -6.0, ["IsolatedP3V3"] = 3.3,
                ["IsolatedP5V"] = 5.0, ["IsolatedP6V"] = 6.0, ["N200V"] = -200.0, ["P3V3"] = 3.3, ["VoltageReferenceVoltage"] = 2.5,
                ["BackBoardTemperature"] = 31.0, ["FrontBoardTemperature"] = 33.0, ["BackBoardAmbientTemperature"] = 28.0,
            };
            foreach (var reading in readings)
            {
                this.Bag.Add(Detector + reading.Key, reading.Value, units: reading.Key.Contains("Temperature") ? "°C" : reading.Key.Contains("Current") ? "A" : "V", formatString: "f2");
            }

            this.Bag.Add(Detector + "HealthCheckLimits", new Collection<HealthCheckLimit<AthenaPropertyId>>
            {
                new HealthCheckLimit<AthenaPropertyId>(AthenaPropertyId.P24V, 22.8, 25.2),
                new HealthCheckLimit<AthenaPropertyId>(AthenaPropertyId.BackBoardTemperature, 0, 70),
            });
        }

        private void Voltage(string name, float preset, double? minimum)
        {
            this.Bag.Add(Detector + "Preset" + name, preset, minimum == null ? null : new CapabilityRange<float>((float)minimum, 0), "V", formatString: "f1");
            this.Bag.Add(Detector + name, (double)preset, units: "V", formatString: "f1");
        }

        private void OnWritten(IReadOnlyList<PropertyObjectIdValuePair> written)
        {
            foreach (var pair in written)
            {
                var path = (string)pair.Path;
                if (path.StartsWith(Detector + "Preset", StringComparison.Ordinal) && this.Bag.Contains(Detector + path.Substring((Detector + "Preset").Length)))
                {
                    this.Bag.Set(Detector + path.Substring((Detector + "Preset").Length), Convert.ToDouble(pair.Value));
                }
                else if (path == nameof(AcquisitionPropertyId.SubstituteHardwareSimulatedData))
                {
                    this.Bag.Set(nameof(AcquisitionPropertyId.HardwareSimulatedDataEnabled), pair.Value);
                }
            }
        }
    }
}
