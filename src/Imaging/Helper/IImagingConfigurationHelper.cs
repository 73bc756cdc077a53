namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.Helper
{
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
   using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging;
   using System;

   /// <summary>
   /// The interface on the module to manage the imaging configuration for one input.
   /// </summary>
   public interface IImagingConfigurationHelper : IDisposable
   {
      /// <summary>
      /// Event raised to indicate that the imaging input configuration has changed. Used in the
      /// WPF UI so that it can listen to PropertyChangedEvent
      /// </summary>
      event EventHandler<ImagingInputPropertyChangedEventArgs> ImagingInputPropertyChanged;

      /// <summary>
      /// Call this to start a write of the collection. Used to temporarily inhibit notifications
      /// </summary>
      void StartWriteCollection();

      /// <summary>
      /// Call this to finish a write of the collection. Used to temporarily inhibit notifications and
      /// enable once the write is complete.
      /// </summary>
      void FinishWriteCollection();

      /// <summary>
      /// Cancel the write process. This will trigger a reload of any configuration that was being worked on.
      /// </summary>
      void CancelWriteCollection();

      /// <summary>
      /// Gets or sets the dwell time, in us.
      /// </summary>
      double Dwell_µs { get; set; }

      /// <summary>
      /// Gets the setting to identify whether an input's configuration is set inconsistently across inputs
      /// to be mostly on.
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <returns>The state of the input configuration consistency</returns>
      bool GetInputConfigurationInconsistent(byte inputIndex);

      /// <summary>
      /// Gets the setting to apply a delay to an input, in us.
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <returns>The input delay</returns>
      double GetInputDelay_us(byte inputIndex);

      /// <summary>
      /// Gets the setting to indicate whether to apply a delay to an input.
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <returns>Setting of input delay enable</returns>
      bool GetInputDelayEnable(byte inputIndex);

      /// <summary>
      /// Gets the setting to apply a gain to an input, in the digital domain, linear, 1.0 = unity gain.
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <returns>Input digital gain</returns>
      double GetInputDigitalGain(byte inputIndex);

      /// <summary>
      /// Gets the setting to apply an offset to an input, in the digital domain, linear. The range is
      /// unbounded and the intended usage for this feature should not rely on the magnitude of it. The suggested setting will vary
      /// with the exact hardware environment. Note that as this is a bias applied to the input signal it may change future system
      /// measurements for that input. Any offset corrections applied by the system or software are a bias on top of this bias, reducing
      /// the usable headroom in the system.
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <returns>Input digital offset</returns>
      ushort GetInputDigitalOffset(byte inputIndex);

      /// <summary>
      /// Gets the setting to apply electronic compensation to an input, in the digital domain. Let C = (2^14 * DF) - 1.
      /// The setting is interpreted as: if V(t) is the input signal modified by the applied bias offsets & gain, then V(t) * (C - Vr(t-1))/C,
      /// where Vr is the filtered value of V.
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <returns>Input digital electronic compensation factor</returns>
      double GetInputElectronicCompensationFactor(byte inputIndex);

      /// <summary>
      /// Indicate whether the input supports electronic compensation
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <returns>Setting of electronic compensation support</returns>
      bool GetInputElectronicCompensationSupported(byte inputIndex);

      /// <summary>
      /// Gets the state of an input.
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <returns>Setting of the input enable flag</returns>
      bool GetInputEnable(byte inputIndex);

      /// <summary>
      /// Gets the imaging attenuation settings applied to an input.
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <returns>The input attenuation</returns>
      ImagingAttenuation GetInputImagingAttenuation(byte inputIndex);

      /// <summary>
      /// Gets the maximum positive and maximum negative input voltage for an input.
      /// On some module types these settings will be linked, for example IHA
      /// where they are alway the exact opposite of each other.
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <returns>The maximum possible values for an input voltage sample</returns>
      ImagingInputVoltages GetInputImagingInputVoltages(byte inputIndex);

      /// <summary>
      /// Gets the setting to invert an input signal in the digital domain.
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <returns>The input inverted flag</returns>
      bool GetInputInvert(byte inputIndex);

      /// <summary>
      /// Gets the setting to bias an input with an offset voltage to apply to an input, in volts.
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <returns>The input offset voltage</returns>
      double GetInputOffsetVoltage(byte inputIndex);

      /// <summary>
      /// Gets the image mixing state.
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <returns>Image mixing selet state</returns>
      ImageMixingSelect GetImageMixingSelect(byte inputIndex);

      /// <summary>
      /// Gets whether image mixing is supported or not
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      bool GetImageMixingSupported(byte inputIndex);

      /// <summary>
      /// Sets the image mixing state.
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <param name="imageMixingSelect">Image mixing select state</param>
      void SetImageMixingSelect(byte inputIndex, ImageMixingSelect imageMixingSelect);

      /// <summary>
      /// Sets the setting to apply a delay to an input, in us
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <param name="delay_us">The input delay, in us</param>
      void SetInputDelay_us(byte inputIndex, double delay_us);

      /// <summary>
      /// Sets the setting to indicate whether to apply a delay to an input.
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <param name="value">The enable input delay setting</param>
      void SetInputDelayEnable(byte inputIndex, bool value);

      /// <summary>
      /// Sets the setting to apply a gain to an input, in the digital domain.
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <param name="value">The input digital gain</param>
      void SetInputDigitalGain(byte inputIndex, double value);

      /// <summary>
      /// Sets the setting to apply an offset to an input, in the digital domain.
      /// The range is unbounded and the intended usage for this feature should not rely on the magnitude of it.
      /// The suggested setting will vary with the exact hardware environment. Note that as this is a bias applied to the
      /// input signal it may change future system measurements for that input.
      /// Any offset corrections applied by the system or software are a bias on top of this bias, reducing the usable headroom in the system.
      /// </summary>
      /// <param name="value">The input digital offset</param>
      void SetInputDigitalOffset(byte inputIndex, ushort value);

      /// <summary>
      /// Sets the setting to apply electronic compensation to an input, in the digital domain.
      /// Let C = (2^14 * DF) - 1.
      /// The setting is interpreted as: if V(t) is the input signal modified by the applied bias offsets & gain,
      /// then V(t) * (C - Vr(t-1))/C, where Vr is the filtered value of V.
      /// Setting EC to 0 is the “Desired setting” for normal operation.
      /// This effectively disables electronic compensation and maintains normal operation.
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <param name="value">The input digital elecronic compensation factor</param>
      void SetInputElectronicCompensationFactor(byte inputIndex, double value);

      /// <summary>
      /// Sets the state of an input. Inputs must be enabled to see the data in an acquired image.
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <param name="value">The input enable flag</param>
      void SetInputEnable(byte inputIndex, bool value);

      /// <summary>
      /// Sets the imaging input settings for an input
      /// </summary>
      /// <param name="inputIndex">the input index</param>
      /// <param name="value">the input imaging input settings</param>
      void SetInputImagingInputSettings(byte inputIndex, ImagingInputSettings value);

      /// <summary>
      /// Sets the maximum positive and maximum negative input voltage for an input.
      /// On some module types these settings will be linked, for example IHA where
      /// they are alway the exact opposite of each other.
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <param name="value">The maximum possible values for an input voltage sample</param>
      void SetInputImagingInputVoltages(byte inputIndex, ImagingInputVoltages value);

      /// <summary>
      /// Sets the setting to invert an input signal in the digital domain.
      /// </summary>
      /// <param name="inputIndex">The input index</param>
      /// <param name="value">The input inverted flag</param>
      void SetInputInvert(byte inputIndex, bool value);

      /// <summary>
      /// Gets the target component information
      /// </summary>
      TargetComponentInfo TargetComponentInfo { get; }
   }
}
