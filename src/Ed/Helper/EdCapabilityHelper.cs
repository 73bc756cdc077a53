using System;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Helper
{
    /// <summary>
    /// Exposes the processor's capability descriptors. Each property is get-only, so its value is
    /// fixed once set at construction.
    /// </summary>
    public sealed class EdCapabilityHelper : IEdCapabilityHelper, IDisposable
    {
        private readonly EdControlClient controlClient;

        private EdCapabilityCache capabilityCache;

        /// <summary>
        /// Only the cache needs releasing. Nulling it makes a second Dispose call skip the cache.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && capabilityCache != null)
            {
                capabilityCache.Dispose();

                capabilityCache = null;
            }
        }

        /// <summary>
        /// There is no finalizer, so the SuppressFinalize call only follows the standard dispose
        /// pattern.
        /// </summary>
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
