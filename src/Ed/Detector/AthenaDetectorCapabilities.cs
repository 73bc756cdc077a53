/*
 * Builds the Athena capability set for five preset properties. For each one it takes the range
 * reported in the device's property info and falls back to a built-in default range when none is
 * found. Each reported CapabilityRange<float> is widened to a Range<double> before
 * AddPresetCapability registers it. The base constructor has already processed the same info array
 * by the time these ranges are added.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Athena;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Detector
{
    public class AthenaDetectorCapabilities : EdDetectorCapabilities
    {
        #region Default Preset Value
        /// <summary>
        /// These fallback ranges are used only for a preset whose float range capability is not
        /// found; for example, a missing back voltage capability yields -125 to 0.
        /// </summary>
        private readonly Range<double> defaultPresetBackVoltage =  new Range<double>(-125.0, 0.0);

        private readonly Range<double> defaultPresetRing1Voltage = new Range<double>(-40.0, 0.0); 

        private readonly Range<double> defaultPresetRingNVoltage = new Range<double>(-190.0, 0.0);

        private readonly Range<double> defaultPresetSubstrateVoltage = new Range<double>(-9.0, 0.0); 

        private readonly Range<double> defaultPresetSensorTemperature = new Range<double>(-60.0, 20.0);
        #endregion

        public AthenaDetectorCapabilities(PropertyObjectInfo[] info) :
            base(info, true)
        {
            var caps = GetCapability<CapabilityRange<float>>(info, AthenaDetectorProperties.PresetBackVoltage);
            // A non-null capability replaces the default outright, so a reported -100 to -10 is
            // used in place of -125 to 0.
            var range = caps is null ? defaultPresetBackVoltage : new Range<double>(caps.Min, caps.Max);
            AddPresetCapability(AthenaDetectorProperties.PresetBackVoltage, range);

            caps = GetCapability<CapabilityRange<float>>(info, AthenaDetectorProperties.PresetRing1Voltage);
            range = caps is null ? defaultPresetRing1Voltage : new Range<double>(caps.Min, caps.Max);
            AddPresetCapability(AthenaDetectorProperties.PresetRing1Voltage, range);

            caps = GetCapability<CapabilityRange<float>>(info, AthenaDetectorProperties.PresetRingNVoltage);
            range = caps is null ? defaultPresetRingNVoltage : new Range<double>(caps.Min, caps.Max);
            AddPresetCapability(AthenaDetectorProperties.PresetRingNVoltage, range);

            caps = GetCapability<CapabilityRange<float>>(info, AthenaDetectorProperties.PresetSubstrateVoltage);
            range = caps is null ? defaultPresetSubstrateVoltage : new Range<double>(caps.Min, caps.Max);
            AddPresetCapability(AthenaDetectorProperties.PresetSubstrateVoltage, range);

            // Sensor temperature follows the same pattern and is the only default range that
            // reaches above zero, up to 20.
            caps = GetCapability<CapabilityRange<float>>(info, AthenaDetectorProperties.PresetSensorTemperature);
            range = caps is null ? defaultPresetSensorTemperature : new Range<double>(caps.Min, caps.Max);
            AddPresetCapability(AthenaDetectorProperties.PresetSensorTemperature, range);
        }
    }
}
