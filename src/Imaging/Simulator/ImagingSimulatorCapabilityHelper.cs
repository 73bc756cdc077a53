/*
 * Exposes the imaging simulator's capability ranges and pattern list. The constructor builds a
 * capability cache over the control client's property bag, fetches the five capabilities in one
 * call, and copies each into a read-only property. Dispose then releases the cache. Because the
 * values are copied at construction, later capability changes on the server are not seen here.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging.Simulator;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;
using System;
using System.Diagnostics.CodeAnalysis;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.Simulator
{
    public sealed class ImagingSimulatorCapabilityHelper : IImagingSimulatorCapabilityHelper
    {
        private readonly IPropertyBagControlClient controlClient;

        /// <summary>
        /// Reads the simulator capabilities from the client's property bag once.
        /// </summary>
        public ImagingSimulatorCapabilityHelper(IPropertyBagControlClient controlClient)
        {
            this.controlClient = controlClient ?? throw new ArgumentNullException(nameof(controlClient));
            capabilityCache = new ImagingSimulatorCapabilityCache(this.controlClient.PropertyBag);
            // All five ids are fetched together before any GetCapability call, which reads from
            // what was fetched.
            capabilityCache.FetchCapabilities(ImagingSimulatorPropertyId.DriftRate_X, ImagingSimulatorPropertyId.DriftRate_Y, ImagingSimulatorPropertyId.ImagePattern, ImagingSimulatorPropertyId.Noise, ImagingSimulatorPropertyId.Scale);
            // The as cast yields null when a capability is absent or of another type, so each of
            // these properties may be null.
            DriftRate_X = capabilityCache.GetCapability(ImagingSimulatorPropertyId.DriftRate_X) as CapabilityRange<double>;
            DriftRate_Y = capabilityCache.GetCapability(ImagingSimulatorPropertyId.DriftRate_Y) as CapabilityRange<double>;
            ImagePattern = capabilityCache.GetCapability(ImagingSimulatorPropertyId.ImagePattern) as CapabilityList<ImagingSimulatorImagePattern>;
            Noise = capabilityCache.GetCapability(ImagingSimulatorPropertyId.Noise) as CapabilityRange<uint>;
            // The Scale property id is exposed under the name ScaleCapabilities.
            ScaleCapabilities = capabilityCache.GetCapability(ImagingSimulatorPropertyId.Scale) as CapabilityRange<uint>;
        }

        #region Disposable
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "This class is sealed so the protected Constructor warning is false")]
        private void Dispose(bool disposing)
        {
            // The cache is cleared after disposal, so repeated Dispose calls do nothing. The
            // capability properties keep the references read in the constructor.
            if (disposing && capabilityCache != null)
            {
                capabilityCache.Dispose();
                capabilityCache = null;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "This class is Sealed")]
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion Disposable
        #region Capabilities

        /// <summary>
        /// Created by the constructor and owned by this helper, which disposes it.
        /// </summary>
        private ImagingSimulatorCapabilityCache capabilityCache;

        public CapabilityRange<double> DriftRate_X { get; }
        public CapabilityRange<double> DriftRate_Y { get; }
        public CapabilityList<ImagingSimulatorImagePattern> ImagePattern { get; }
        public CapabilityRange<uint> Noise { get; }
        public CapabilityRange<uint> ScaleCapabilities { get; }

        #endregion Capabilities
    }
}
