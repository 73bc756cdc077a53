namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.Helper
{
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging;
   using System;

   /// <summary>
   /// The interface to the Imaging capabilities supported by the module hardware.
   /// </summary>
   public interface IImagingCapabilityHelper : IDisposable
   {
      /// <summary>
      /// Gets the allowed dwell time for an imaging input, in us
      /// </summary>
      CapabilityRange<double> AllowedDwell_us { get; }
      /// <summary>
      /// Gets the allowed digital gain for an imaging input
      /// </summary>
      CapabilityRange<double> AllowedDigitalGain { get; }
      /// <summary>
      /// Gets the allowed digital offset for an imaging input
      /// </summary>
      CapabilityRange<ushort> AllowedDigitalOffset { get; }
      /// <summary>
      /// Gets the allowed input delay for an imaging input, in us
      /// </summary>
      CapabilitySteppedRange<double> AllowedInputDelay_us { get; }
      /// <summary>
      /// Gets the allowed electronic compensation factor for an imaging input
      /// let C = (2^14 * DF) - 1
      /// </summary>
      CapabilityRange<double> AllowedInputElectronicCompensationFactor { get; }
      /// <summary>
      /// Gets the allowed input offset voltage for an imaging input
      /// </summary>
      CapabilityRange<double> AllowedInputOffsetVoltage { get; }
      /// <summary>
      /// Gets the allowed input settings for an imaging input
      /// </summary>
      ImagingInputSettingsCapabilities AllowedInputSettings { get; }
      /// <summary>
      /// Gets the allowed input voltage limits for an imaging input
      /// </summary>
      ImagingInputVoltageLimitsCapabilities AllowedInputVoltageLimits { get; }
      /// <summary>
      /// Gets the allowed number of inputs for the module
      /// </summary>
      byte AllowedNumberOfInputs { get; }
   }
}
