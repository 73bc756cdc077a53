using System;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Helper
{
    public interface IEdCapabilityHelper : IDisposable
    {
        #region Properties

        /// <summary>
        /// These capability members list the ADC select modes and the range of sample set counts
        /// that StartAdcSampleAcquisition accepts.
        /// </summary>
        CapabilityList<EdAdcSampleSelectMode> AdcSampleSelectModeCapabilities { get; }
        CapabilityRange<int> AdcSampleSetsCapabilities { get; }

        /// <summary>
        /// Gets the ADC sample period capabilities.
        /// </summary>
        CapabilityList<EdAdcSamplePeriod> AdcSamplePeriodCapabilities { get; }

        /// <summary>
        /// Gets the detector cable length capabilities.
        /// </summary>
        CapabilityRange<double> DetectorCableLengthCapabilities { get; }

        /// <summary>
        /// Gets the digital fine gain capabilities.
        /// </summary>
        CapabilityRange<double> DigitalFineGainCapabilities { get; }

        /// <summary>
        /// Gets the noise sampling period capabilities.
        /// </summary>
        CapabilitySteppedRange<double> NoiseSamplingPeriodCapabilities { get; }

        /// <summary>
        /// Gets the peaking time capabilities.
        /// </summary>
        CapabilitySteppedRange<double> PeakingTimeCapabilities { get; }

        /// <summary>
        /// Gets the pre-set time capabilities.
        /// </summary>
        CapabilitySteppedRange<double> PresetTimeCapabilities { get; }

        /// <summary>
        /// Gets the ramp lower level capabilities.
        /// </summary>
        CapabilityRange<int> RampLowerLevelCapabilities { get; }

        /// <summary>
        /// Gets the ramp upper level capabilities.
        /// </summary>
        CapabilityRange<int> RampUpperLevelCapabilities { get; }

        /// <summary>
        /// Gets the recognition channel 0 length capabilities.
        /// </summary>
        CapabilitySteppedRange<double> RecognitionChannel0LengthCapabilities { get; }

        /// <summary>
        /// Gets the recognition channel 0 threshold capabilities.
        /// </summary>
        CapabilityRange<uint> RecognitionChannel0ThresholdCapabilities { get; }

        /// <summary>
        /// Gets the recognition channel 1 length capabilities.
        /// </summary>
        CapabilitySteppedRange<double> RecognitionChannel1LengthCapabilities { get; }

        /// <summary>
        /// Gets the recognition channel 1 threshold capabilities.
        /// </summary>
        CapabilityRange<uint> RecognitionChannel1ThresholdCapabilities { get; }

        /// <summary>
        /// Gets the recognition channel 2 length capabilities.
        /// </summary>
        CapabilitySteppedRange<double> RecognitionChannel2LengthCapabilities { get; }

        /// <summary>
        /// Gets the recognition channel 2 threshold capabilities.
        /// </summary>
        CapabilityRange<uint> RecognitionChannel2ThresholdCapabilities { get; }

        /// <summary>
        /// Gets the recognition width limit capabilities.
        /// </summary>
        CapabilitySteppedRange<double> RecognitionWidthLimitCapabilities { get; }

        /// <summary>
        /// Gets the restore protect time capabilities.
        /// </summary>
        CapabilitySteppedRange<double> RestoreProtectTimeCapabilities { get; }

        /// <summary>
        /// Gets the step settling time capabilities.
        /// </summary>
        CapabilitySteppedRange<double> StepSettlingTimeCapabilities { get; }

        #endregion
    }
}
