namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSynchronization.Helper
{
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.OemSynchronization;
   using System;

   /// <summary>
   /// The interface to the OEM Synchronization module capable settings.
   /// </summary>
   public interface IOemSynchronizationCapabilityHelper : IDisposable
   {
      /// <summary>
      /// Gets the range of valid NumberOfFrames parameter values
      /// </summary>
      ICapabilityRange<int> NumberOfFrames { get; }

      /// <summary>
      /// Gets the range of valid NumberOfPixels parameter values
      /// </summary>
      ICapabilityRange<int> NumberOfPixels { get; }

      /// <summary>
      /// Gets the range of valid OemSynchronizationMode values
      /// </summary>
      ICapabilityList<OemSynchronizationMode> OemSynchronizationModes { get; }

      /// <summary>
      /// Gets the range of valid TimePerPixel_us settings
      /// </summary>
      ICapabilitySteppedRange<double> TimePerPixel_us { get; }

      /// <summary>
      /// Gets the range of valid TimeSyncToPixelStart_us settings
      /// </summary>
      ICapabilitySteppedRange<double> TimeSyncToPixelStart_us { get; }

      /// <summary>
      /// Gets the range of valid LinesPerFrame settings
      /// </summary>
      ICapabilityRange<ushort> LinesPerFrame { get; }
   }
}
