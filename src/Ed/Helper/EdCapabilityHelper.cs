/*
 * Collects, once at construction, the capabilities of a fixed set of ED properties from the
 * control client's property bag and exposes each one as a typed, read-only property. A capability
 * cache is filled in a single batch and then queried id by id. Each result is cast to the type its
 * property expects. Because every property is assigned in the constructor, the values stay
 * readable after Dispose releases the cache.
 */
using System;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Helper
{
    public sealed class EdCapabilityHelper : IEdCapabilityHelper, IDisposable
    {
        /// <summary>
        /// Never null after construction, because the constructor throws ArgumentNullException for
        /// a null client.
        /// </summary>
        private readonly EdControlClient controlClient;

        /// <summary>
        /// Owned by this helper and released by Dispose; it is set to null afterwards so a repeated
        /// Dispose does nothing.
        /// </summary>
        private EdCapabilityCache capabilityCache;

        /// <summary>
        /// Reads the capabilities once, those of the segment properties from Segment_0. ADC, noise
        /// sampling and ramp capabilities have no property id and stay null.
        /// </summary>
        public EdCapabilityHelper(EdControlClient controlClient)
        {
            this.controlClient = controlClient ?? throw new ArgumentNullException(nameof(controlClient));
            capabilityCache = new EdCapabilityCache(this.controlClient.PropertyBag);
            // All fifteen ids are fetched in one batch, and each lookup below uses one of them; a
            // new property needs its id added to this call as well as its own lookup.
            capabilityCache.FetchCapabilities(new PropertyPath("Segment_0"), EdPropertyId.Enable, EdPropertyId.EdPHAL_DetectorCableLength, EdPropertyId.DigitalGain, EdPropertyId.PeakingTime_s, EdPropertyId.PresetTime_s,
                EdPropertyId.RecognitionChannelLength0_s, EdPropertyId.RecognitionChannelThreshold0, EdPropertyId.RecognitionChannelLength1_s, EdPropertyId.RecognitionChannelThreshold1,
                EdPropertyId.RecognitionChannelLength2_s, EdPropertyId.RecognitionChannelThreshold2, EdPropertyId.RecognitionWidthLimit_s, EdPropertyId.ProtectRestoreOdrTime_s, EdPropertyId.ProtectRestoreRcTime_s, EdPropertyId.SettlingTime_s);

            // Each result is cast with as, so a capability of an unexpected type becomes null
            // instead of throwing; callers should expect any of these properties to be null.
            EnabledCapabilities = capabilityCache.GetCapability(EdPropertyId.Enable) as CapabilityBool;
            DetectorCableLengthCapabilities = capabilityCache.GetCapability(EdPropertyId.EdPHAL_DetectorCableLength) as CapabilityRange<double>;
            // Some property names differ from their ids: DigitalFineGain reads DigitalGain, and
            // further down RestoreNonLinearityProtectTime reads ProtectRestoreOdrTime_s,
            // RestoreProtectTime reads ProtectRestoreRcTime_s and StepSettlingTime reads
            // SettlingTime_s.
            DigitalFineGainCapabilities = capabilityCache.GetCapability(EdPropertyId.DigitalGain) as CapabilityRange<double>;
            PeakingTimeCapabilities = capabilityCache.GetCapability(EdPropertyId.PeakingTime_s) as CapabilitySteppedRange<double>;
            PresetTimeCapabilities = capabilityCache.GetCapability(EdPropertyId.PresetTime_s) as CapabilitySteppedRange<double>;
            RecognitionChannel0LengthCapabilities = capabilityCache.GetCapability(EdPropertyId.RecognitionChannelLength0_s) as CapabilitySteppedRange<double>;
            // Thresholds are cast to unsigned integer ranges, while lengths and times are cast to
            // stepped double ranges.
            RecognitionChannel0ThresholdCapabilities = capabilityCache.GetCapability(EdPropertyId.RecognitionChannelThreshold0) as CapabilityRange<uint>;
            RecognitionChannel1LengthCapabilities = capabilityCache.GetCapability(EdPropertyId.RecognitionChannelLength1_s) as CapabilitySteppedRange<double>;
            RecognitionChannel1ThresholdCapabilities = capabilityCache.GetCapability(EdPropertyId.RecognitionChannelThreshold1) as CapabilityRange<uint>;
            RecognitionChannel2LengthCapabilities = capabilityCache.GetCapability(EdPropertyId.RecognitionChannelLength2_s) as CapabilitySteppedRange<double>;
            RecognitionChannel2ThresholdCapabilities = capabilityCache.GetCapability(EdPropertyId.RecognitionChannelThreshold2) as CapabilityRange<uint>;
            RecognitionWidthLimitCapabilities = capabilityCache.GetCapability(EdPropertyId.RecognitionWidthLimit_s) as CapabilitySteppedRange<double>;
            RestoreNonLinearityProtectTimeCapabilities = capabilityCache.GetCapability(EdPropertyId.ProtectRestoreOdrTime_s) as CapabilitySteppedRange<double>;
            RestoreProtectTimeCapabilities = capabilityCache.GetCapability(EdPropertyId.ProtectRestoreRcTime_s) as CapabilitySteppedRange<double>;
            StepSettlingTimeCapabilities = capabilityCache.GetCapability(EdPropertyId.SettlingTime_s) as CapabilitySteppedRange<double>;
        }

        private void Dispose(bool disposing)
        {
            // The null check makes a second call a no-op.
            if (disposing && capabilityCache != null)
            {
                capabilityCache.Dispose();

                capabilityCache = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

#pragma warning disable CS0108 // Member hides inherited member; missing new keyword
        public CapabilityBool EnabledCapabilities { get; }

        public CapabilityList<EdAdcSamplePeriod> AdcSamplePeriodCapabilities { get; }

        public CapabilityList<EdAdcSampleSelectMode> AdcSampleSelectModeCapabilities { get; }

        public CapabilityRange<int> AdcSampleSetsCapabilities { get; }

        public CapabilityRange<double> DetectorCableLengthCapabilities { get; }

        public CapabilityRange<double> DigitalFineGainCapabilities { get; }

        public CapabilitySteppedRange<double> NoiseSamplingPeriodCapabilities { get; }

        public CapabilitySteppedRange<double> PeakingTimeCapabilities { get; }

        public CapabilitySteppedRange<double> PresetTimeCapabilities { get; }

        public CapabilityRange<int> RampLowerLevelCapabilities { get; }

        public CapabilityRange<int> RampUpperLevelCapabilities { get; }

        public CapabilitySteppedRange<double> RecognitionChannel0LengthCapabilities { get; }

        public CapabilityRange<uint> RecognitionChannel0ThresholdCapabilities { get; }

        public CapabilitySteppedRange<double> RecognitionChannel1LengthCapabilities { get; }

        public CapabilityRange<uint> RecognitionChannel1ThresholdCapabilities { get; }

        public CapabilitySteppedRange<double> RecognitionChannel2LengthCapabilities { get; }

        public CapabilityRange<uint> RecognitionChannel2ThresholdCapabilities { get; }

        public CapabilitySteppedRange<double> RecognitionWidthLimitCapabilities { get; }

        public CapabilitySteppedRange<double> RestoreNonLinearityProtectTimeCapabilities { get; }

        public CapabilitySteppedRange<double> RestoreProtectTimeCapabilities { get; }

        public CapabilitySteppedRange<double> StepSettlingTimeCapabilities { get; }
#pragma warning restore CS0108 // Member hides inherited member; missing new keyword
    }
}
