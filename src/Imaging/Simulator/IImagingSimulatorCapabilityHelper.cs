namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.Simulator
{
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging.Simulator;
   using System;

   /// <summary>
   /// The helper interface on an imaging simulator to manage capabilities
   /// </summary>
   public interface IImagingSimulatorCapabilityHelper : IDisposable
   {
      /// <summary>
      /// Gets the range of valid drift X rate values, in pixels / frame
      /// </summary>
      CapabilityRange<double> DriftRate_X { get; }

      /// <summary>
      /// Gets the range of valid drift Y rate values, in pixels / frame
      /// </summary>
      CapabilityRange<double> DriftRate_Y { get; }

      /// <summary>
      /// Gets the range of valid image pattern values
      /// </summary>
      CapabilityList<ImagingSimulatorImagePattern> ImagePattern { get; }

      /// <summary>
      /// Gets the range of valid noise values
      /// </summary>
      CapabilityRange<uint> Noise { get; }
   }
}
