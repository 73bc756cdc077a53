/*
 * Registers preset voltage ranges for back, ring 1, ring N and substrate voltages from the
 * supplied property info. The constructor resolves each preset the same way: it looks up a float
 * range capability for the property, converts it to a double range, or uses a built-in default
 * when none is found, then passes it to AddPresetCapability.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Detector
{
    public class HyperionDetectorCapabilities : EdDetectorCapabilities
    {
        /// <summary>
        /// Fallback ranges, used only when the info has no range capability for the matching
        /// property; each runs from a negative limit up to zero.
        /// </summary>
        private readonly Range<double> defaultPresetBackVoltage = new Range<double>(-125, 0);
        private readonly Range<double> defaultPresetRing1Voltage = new Range<double>(-40, 0);
        private readonly Range<double> defaultPresetRingNVoltage = new Range<double>(-190, 0);
        private readonly Range<double> defaultPresetSubstrateVoltage = new Range<double>(-19, 0);

        public HyperionDetectorCapabilities(PropertyObjectInfo[] info)
            : base(info, true)
        {
            // A null lookup selects the default; otherwise the float bounds are widened to double,
            // so a reported -100..0 becomes Range<double>(-100, 0).
            var backVoltRange = GetCapability<CapabilityRange<float>>(info, HyperionDetectorProperties.PresetBackVoltage);
            var backVolt = backVoltRange != null ? new Range<double>(backVoltRange.Min, backVoltRange.Max) : defaultPresetBackVoltage;
            AddPresetCapability(HyperionDetectorProperties.PresetBackVoltage, backVolt);

            // Same lookup-or-default step, with the -40..0 fallback.
            var ring1VoltRange = GetCapability<CapabilityRange<float>>(info, HyperionDetectorProperties.PresetRing1Voltage);
            var ring1Volt = ring1VoltRange != null ? new Range<double>(ring1VoltRange.Min, ring1VoltRange.Max) : defaultPresetRing1Voltage;
            AddPresetCapability(HyperionDetectorProperties.PresetRing1Voltage, ring1Volt);

            var ringNVoltRange = GetCapability<CapabilityRange<float>>(info, HyperionDetectorProperties.PresetRingNVoltage);
            var ringNVolt = ringNVoltRange != null ? new Range<double>(ringNVoltRange.Min, ringNVoltRange.Max) : defaultPresetRingNVoltage;
            AddPresetCapability(HyperionDetectorProperties.PresetRingNVoltage, ringNVolt);

            // The substrate preset is registered last.
            var substrateVoltRange = GetCapability<CapabilityRange<float>>(info, HyperionDetectorProperties.PresetSubstrateVoltage);
            var substrateVolt = substrateVoltRange != null ? new Range<double>(substrateVoltRange.Min, substrateVoltRange.Max) : defaultPresetSubstrateVoltage;
            AddPresetCapability(HyperionDetectorProperties.PresetSubstrateVoltage, substrateVolt);
        }
    }
}
