/*
 * Reads the imaging capability limits from a property bag client once, at construction, and
 * exposes them as read-only properties. The constructor asks the property bag for the maximum
 * input count and loads the pixel dwell capability into an ImagingCapabilityCache. It then loads
 * seven per-input capabilities for each input path and reads the cached values back by property
 * id. The cache belongs to this object and is released through Dispose, while the properties keep
 * their values after disposal.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;
using System;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.Helper
{
    public class ImagingCapabilityHelper : IImagingCapabilityHelper
    {
        #region private/protected fields

        /// <summary>
        /// Joined with a zero-based input index to build per-input property paths, so index 1 gives
        /// "Input_1".
        /// </summary>
        private const string INPUT_PREFIX = "Input_";

        private readonly IPropertyBagControlClient imagingControlClient;

        /// <summary>
        /// Set by the first Dispose(bool) call so that later calls do nothing.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Created in the constructor, where every capability fetch and lookup goes through it;
        /// Dispose(true) disposes it and clears it.
        /// </summary>
        private ImagingCapabilityCache imagingCapabilityCache;

        #endregion private/protected fields

        #region public properties

        public CapabilityRange<double> AllowedDwell_us { get; }

        public CapabilityRange<double> AllowedDigitalGain { get; }

        public CapabilityRange<ushort> AllowedDigitalOffset { get; }

        public CapabilitySteppedRange<double> AllowedInputDelay_us { get; }

        public CapabilityRange<double> AllowedInputElectronicCompensationFactor { get; }

        public CapabilityRange<double> AllowedInputOffsetVoltage { get; }

        public ImagingInputSettingsCapabilities AllowedInputSettings { get; }

        public ImagingInputVoltageLimitsCapabilities AllowedInputVoltageLimits { get; }

        /// <summary>
        /// Gets the maximum number of inputs supported by the system.
        /// </summary>
        public byte AllowedNumberOfInputs { get; }

        #endregion public properties

        /// <summary> Class constructor. </summary>
        public ImagingCapabilityHelper(IPropertyBagControlClient imagingControlClient)
        {
            // A null client throws here, before the property bag is touched.
            this.imagingControlClient = imagingControlClient ?? throw new ArgumentNullException(nameof(imagingControlClient));
            imagingCapabilityCache = new ImagingCapabilityCache(this.imagingControlClient.PropertyBag);

            // This count bounds the per-input loop below; a value of 0 skips every per-input
            // fetch.
            AllowedNumberOfInputs = this.imagingControlClient.PropertyBag.GetValue<ImagingPropertyId, byte>(ImagingPropertyId.MaxSimultaneousInputs);
            imagingCapabilityCache.FetchCapabilities(ImagingPropertyId.AllowedPixelDwellImaging_us);

            // With two inputs, the loop builds "Input_0" and "Input_1" and issues fourteen
            // fetches, seven per path.
            for (int input = 0; input < AllowedNumberOfInputs; input++)
            {
                var inputPath = new PropertyPath(INPUT_PREFIX + input.ToString());
                imagingCapabilityCache.FetchCapabilities(inputPath, ImagingPropertyId.PropInputDigitalGain);
                imagingCapabilityCache.FetchCapabilities(inputPath, ImagingPropertyId.PropInputDigitalOffset);
                imagingCapabilityCache.FetchCapabilities(inputPath, ImagingPropertyId.PropInputElectronicCompensationGroup);
                imagingCapabilityCache.FetchCapabilities(inputPath, ImagingPropertyId.PropInputSettings);
                imagingCapabilityCache.FetchCapabilities(inputPath, ImagingPropertyId.PropVoltageLimits);
                imagingCapabilityCache.FetchCapabilities(inputPath, ImagingPropertyId.PropInputDelay);
                imagingCapabilityCache.FetchCapabilities(inputPath, ImagingPropertyId.PropInputOffset);
            }

            // Each lookup passes only the property id, with no input path. The 'as' cast leaves a
            // property null, instead of throwing, when the cached object is not of the expected
            // capability type.
            AllowedDwell_us = imagingCapabilityCache.GetCapability(ImagingPropertyId.AllowedPixelDwellImaging_us) as CapabilityRange<double>;
            AllowedDigitalGain = imagingCapabilityCache.GetCapability(ImagingPropertyId.PropInputDigitalGain) as CapabilityRange<double>;
            AllowedDigitalOffset = imagingCapabilityCache.GetCapability(ImagingPropertyId.PropInputDigitalOffset) as CapabilityRange<ushort>;
            AllowedInputElectronicCompensationFactor = imagingCapabilityCache.GetCapability(ImagingPropertyId.PropInputElectronicCompensationGroup) as CapabilityRange<double>;
            AllowedInputDelay_us = imagingCapabilityCache.GetCapability(ImagingPropertyId.PropInputDelay) as CapabilitySteppedRange<double>;
            AllowedInputOffsetVoltage = imagingCapabilityCache.GetCapability(ImagingPropertyId.PropInputOffset) as CapabilityRange<double>;
            AllowedInputSettings = imagingCapabilityCache.GetCapability(ImagingPropertyId.PropInputSettings) as ImagingInputSettingsCapabilities;
            AllowedInputVoltageLimits = imagingCapabilityCache.GetCapability(ImagingPropertyId.PropVoltageLimits) as ImagingInputVoltageLimitsCapabilities;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // With disposing false the cache is left untouched, yet the object is still marked
                // disposed below.
                if (disposing && imagingCapabilityCache != null)
                {
                    imagingCapabilityCache.Dispose();
                    // Clearing the reference means the cache is disposed at most once.
                    imagingCapabilityCache = null;
                }

                disposedValue = true;
            }
        }

        #region IDisposable Support

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support

    }
}
