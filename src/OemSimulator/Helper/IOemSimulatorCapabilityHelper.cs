namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSimulator.Helper
{
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
   using System;

   /// <summary>
   /// The interface to the capabilities of the oem simulator
   /// </summary>
   internal interface IOemSimulatorCapabilityHelper : IDisposable
   {
      /// <summary>
      /// Gets the range of allowed pause times between a chord (X or Y ramp) completing
      /// and the next chord starting.
      /// </summary>
      CapabilityRange<uint> ChordStartPause_us { get; }

      /// <summary>
      /// Gets the range of allowed dwell time values for the Dwell_us setting
      /// </summary>
      CapabilityRange<double> Dwell_us { get; }

      /// <summary>
      /// Gets the range of allowed scan voltages for the ScanAreaVoltages setting
      /// </summary>
      ScanVoltageLimitsCapabilities ScanAreaVoltagesCapabilities { get; }

      /// <summary>
      /// Gets the range of allowed scan voltages for the ScanVoltagesLimits setting
      /// </summary>
      ScanVoltageLimitsCapabilities ScanVoltageLimitsCapabilities { get; }
   }
}
