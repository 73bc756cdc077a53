/*
 * Builds the preset limits an XMax detector accepts from the property descriptions passed in. The
 * base constructor runs first with the same info array. The constructor then looks up a float
 * range capability for each of five preset properties. It converts each one to a double range, or
 * falls back to a fixed default when the lookup returns null, and registers it through
 * AddPresetCapability under the matching interface property name. Lookup keys come from
 * XMaxDetectorProperties, while registration keys come from the management interface names, so
 * each preset is carried from one naming scheme to the other.
 */
using System;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.XMax;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Common;
using MustangDetInterface=NORVOLOR.Mustang.Acquisition.Interfaces.Management.Ed.XMaxDetectorPropertyNames;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Detector
{
    public class XMaxDetectorCapabilities : EdDetectorCapabilities
    {
        /// <summary>
        /// These fallback limits are used only when info yields no range for the matching property.
        /// As instance field initializers, they are assigned before the base constructor runs, so
        /// they are ready inside this constructor.
        /// </summary>
        private readonly Range<Double> defaultPresetBackVoltage = new Range<Double>(-200, 0);
        private readonly Range<Double> defaultPresetRing1Voltage = new Range<Double>(-50, 0);
        private readonly Range<Double> defaultPresetRingNVoltage = new Range<Double>(-200, 0);
        private readonly Range<Double> defaultPresetSubstrateVoltage = new Range<Double>(-20, 0);
        private readonly Range<Double> defaultPresetDetectorTemperature = new Range<Double>(-273, 100);

        /// <summary>
        /// Each of the five blocks below repeats the same steps: look up, fall back, register.
        /// Adding another preset means adding one more block with its own default field.
        /// </summary>
        public XMaxDetectorCapabilities(PropertyObjectInfo[] info, bool isDetectorSerialNoSupported) : base(info, isDetectorSerialNoSupported)
        {
            var capability = GetCapability<CommonData.Saturn.Capabilities.CapabilityRange<Single>>(info,
                                                                                                   XMaxDetectorProperties
                                                                                                       .PresetBackVoltage);
            // A capability with Single Min -150 and Max 0 becomes Range<Double>(-150, 0), and
            // widening float to double keeps those values exact. A null lookup gives the default
            // of -200 to 0 instead.
            var presetBackVoltageRange = capability == null
                                             ? defaultPresetBackVoltage
                                             : new Range<Double>(capability.Min, capability.Max);
            AddPresetCapability(MustangDetInterface.PresetBackVoltage, presetBackVoltageRange);

            // The capability variable is reused, so every lookup in this constructor must ask for
            // the same CapabilityRange<Single> type.
            capability = GetCapability<CommonData.Saturn.Capabilities.CapabilityRange<Single>>(info,
                                                                                                XMaxDetectorProperties
                                                                                                    .PresetRing1Voltage);
            var presetRing1VoltageRange = capability == null
                                              ? defaultPresetRing1Voltage
                                              : new Range<Double>(capability.Min, capability.Max);
            AddPresetCapability(MustangDetInterface.PresetRing1Voltage, presetRing1VoltageRange);

            capability = GetCapability<CommonData.Saturn.Capabilities.CapabilityRange<Single>>(info,
                                                                                               XMaxDetectorProperties
                                                                                                   .PresetRingNVoltage);
            var presetRingNVoltageRange = capability == null
                                              ? defaultPresetRingNVoltage
                                              : new Range<Double>(capability.Min, capability.Max);
            AddPresetCapability(MustangDetInterface.PresetRingNVoltage, presetRingNVoltageRange);

            capability = GetCapability<CommonData.Saturn.Capabilities.CapabilityRange<Single>>(info,
                                                                                               XMaxDetectorProperties
                                                                                                   .PresetSubstrateVoltage);
            var presetSubstrateVoltageRange = capability == null
                                                 ? defaultPresetSubstrateVoltage
                                                 : new Range<Double>(capability.Min, capability.Max);
            AddPresetCapability(MustangDetInterface.PresetSubstrateVoltage, presetSubstrateVoltageRange);

            capability = GetCapability<CommonData.Saturn.Capabilities.CapabilityRange<Single>>(info,
                                                                                               XMaxDetectorProperties
                                                                                                   .PresetDetectorTemperature);
            var presetDetectorTemperatureRange = capability == null
                                                     ? defaultPresetDetectorTemperature
                                                     : new Range<Double>(capability.Min, capability.Max);
            AddPresetCapability(MustangDetInterface.PresetDetectorTemperature, presetDetectorTemperatureRange);
        }
    }
}
