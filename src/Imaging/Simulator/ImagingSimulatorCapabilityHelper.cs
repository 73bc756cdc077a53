using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging.Simulator;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;
using System;
using System.Diagnostics.CodeAnalysis;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.Simulator
{
    /// <summary>
    /// Exposes the imaging simulator capability ranges and lists. Dispose releases the capability
    /// cache it owns.
    /// </summary>
    public sealed class ImagingSimulatorCapabilityHelper : IImagingSimulatorCapabilityHelper
    {
        private readonly IPropertyBagControlClient controlClient;

        #region Disposable
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "This class is sealed so the protected Constructor warning is false")]
        private void Dispose(bool disposing)
        {
            // Setting the field to null makes a second Dispose call do nothing.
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

        private ImagingSimulatorCapabilityCache capabilityCache;

        public CapabilityRange<double> DriftRate_X { get; }
        public CapabilityRange<double> DriftRate_Y { get; }
        public CapabilityList<ImagingSimulatorImagePattern> ImagePattern { get; }
        public CapabilityRange<uint> Noise { get; }
        public CapabilityRange<uint> ScaleCapabilities { get; }

        #endregion Capabilities
    }
}
