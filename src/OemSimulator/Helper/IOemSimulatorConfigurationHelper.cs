namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSimulator.Helper
{
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
   using System;
   using System.ComponentModel;
   using System.Windows;

   /// <summary>
   /// The helper interface to configure the scanning behaviour of the simulator module
   /// </summary>
   public interface IOemSimulatorConfigurationHelper : INotifyPropertyChanged, IDisposable
   {
      /// <summary>
      /// Gets or sets the setting for external control mode. If this is true the server
      /// will turn over control of the X and Y output signals only when scanning.
      /// </summary>
      bool ExternalControl { get; set; }

      /// <summary>
      /// Gets or sets the voltages of the scanned area
      /// </summary>
      ScanAreaVoltages ScanAreaVoltages { get; set; }

      /// <summary>
      /// Gets or sets the limits of the X/Y output in the scanning domain
      /// </summary>
      ScanVoltageLimits ScanVoltageLimits { get; set; }
   }
}
