/*
 * Builds the preset capability ranges for an X-ACT detector from the property descriptions passed
 * in. The constructor looks up eight preset properties in the info array by their
 * XActDetectorProperties paths. Each range it finds is copied into a Range and registered with the
 * base class under the matching XActDetectorPropertyNames name. When a lookup returns null, a
 * fixed default range from a field is used instead, so each of the eight presets still gets a
 * range.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.Interfaces.Management.Ed;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Detector
{
    /// <summary>
    /// Adds eight preset ranges on top of what EdDetectorCapabilities builds from the same info.
    /// The base constructor runs first, so its own capabilities exist before any of these are
    /// added.
    /// </summary>
    public class XActDetectorCapabilities : EdDetectorCapabilities
    {
        /// <summary>
        /// These are fallback ranges, used only when the info carries no range for the matching
        /// preset. Each one is (min, max); for example, the back voltage default spans -250 to 0.
        /// </summary>
        private readonly Range<double> defaultPresetBackVoltage = new Range<double>(-250, 0);
        private readonly Range<double> defaultPresetRing1Voltage = new Range<double>(-50, 0);
        private readonly Range<double> defaultPresetRingNVoltage = new Range<double>(-200, 0);
        private readonly Range<double> defaultPresetSubstrateVoltage = new Range<double>(-20, 0);
        private readonly Range<double> defaultPresetPrimaryVoltage = new Range<double>(0, 3);
        /// <summary>
        /// The two temperature defaults share an upper bound of 30 but differ at the low end:
        /// primary goes down to -40, while secondary stops at 0.
        /// </summary>
        private readonly Range<double> defaultPresetPrimaryTemperature = new Range<double>(-40, 30);
        private readonly Range<double> defaultPresetSecondaryVoltage = new Range<double>(0, 3);
        private readonly Range<double> defaultPresetSecondaryTemperature = new Range<double>(0, 30);

        /// <summary>
        /// The same info array is passed to the base constructor and to each of the eight lookups
        /// below.
        /// </summary>
        public XActDetectorCapabilities(PropertyObjectInfo[] info)
            : base(info, false) // false is to indicate Xact comm proto.
        {
            // Read the BackVoltage value and save it.
            CapabilityRange<double> capability = GetCapability<CapabilityRange<double>>(info, XActDetectorProperties.PresetBackVoltage);
            // Only Min and Max are copied out of the capability. For example, a reported range of
            // -200..0 is registered as -200..0, while a null result registers the -250..0 default.
            Range<double> presetBackVoltage = (capability != null) ? new Range<double>(capability.Min, capability.Max) : defaultPresetBackVoltage;
            AddPresetCapability(XActDetectorPropertyNames.PresetBackVoltage, presetBackVoltage);

            // The remaining seven presets repeat the same lookup, fallback and register steps. The
            // capability variable is reused, so each block must assign it before testing it
            // against null.
            capability = GetCapability<CapabilityRange<double>>(info, XActDetectorProperties.PresetRing1Voltage);
            Range<double> presetRing1Voltage = (capability != null) ? new Range<double>(capability.Min, capability.Max) : defaultPresetRing1Voltage;
            AddPresetCapability(XActDetectorPropertyNames.PresetRing1Voltage, presetRing1Voltage);

            capability = GetCapability<CapabilityRange<double>>(info, XActDetectorProperties.PresetRingNVoltage);
            Range<double> presetRingNVoltage = (capability != null) ? new Range<double>(capability.Min, capability.Max) : defaultPresetRingNVoltage;
            AddPresetCapability(XActDetectorPropertyNames.PresetRingNVoltage, presetRingNVoltage);

            capability = GetCapability<CapabilityRange<double>>(info, XActDetectorProperties.PresetSubstrateVoltage);
            Range<double> presetSubstrateVoltage = capability != null ? new Range<double>(capability.Min, capability.Max) : defaultPresetSubstrateVoltage;
            AddPresetCapability(XActDetectorPropertyNames.PresetSubstrateVoltage, presetSubstrateVoltage);

            capability = GetCapability<CapabilityRange<double>>(info, XActDetectorProperties.PresetPrimaryVoltage);
            Range<double> presetPrimaryVoltage = (capability != null) ? new Range<double>(capability.Min, capability.Max) : defaultPresetPrimaryVoltage;
            AddPresetCapability(XActDetectorPropertyNames.PresetPrimaryVoltage, presetPrimaryVoltage);

            capability = GetCapability<CapabilityRange<double>>(info, XActDetectorProperties.PresetPrimaryTemperature);
            Range<double> presetPrimaryTemperature = (capability != null) ? new Range<double>(capability.Min, capability.Max) : defaultPresetPrimaryTemperature;
            AddPresetCapability(XActDetectorPropertyNames.PresetPrimaryTemperature, presetPrimaryTemperature);

            capability = GetCapability<CapabilityRange<double>>(info, XActDetectorProperties.PresetSecondaryVoltage);
            Range<double> presetSecondaryVoltage = (capability != null) ? new Range<double>(capability.Min, capability.Max) : defaultPresetSecondaryVoltage;
            AddPresetCapability(XActDetectorPropertyNames.PresetSecondaryVoltage, presetSecondaryVoltage);

            // Adding a preset takes a path in XActDetectorProperties, a name in
            // XActDetectorPropertyNames and a default range field, wired up in the same three-line
            // pattern as these blocks.
            capability = GetCapability<CapabilityRange<double>>(info, XActDetectorProperties.PresetSecondaryTemperature);
            Range<double> presetSecondaryTemperature = (capability != null) ? new Range<double>(capability.Min, capability.Max) : defaultPresetSecondaryTemperature;
            AddPresetCapability(XActDetectorPropertyNames.PresetSecondaryTemperature, presetSecondaryTemperature);
        }
    }
}
