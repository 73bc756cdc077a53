using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;
using System;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSimulator.Helper
{
    /// <summary>
    /// Only the capability cache is disposed; the control client field is left alone.
    /// </summary>
    public sealed class OemSimulatorCapabilityHelper : IOemSimulatorCapabilityHelper, IDisposable
    {
        private readonly IPropertyBagControlClient oemSimulatorControlClient;

        private OemSimulatorCapabilityCache oemSimulatorCapabilityCache;

        #region IDisposable Members

        /// <summary>
        /// The cache is disposed once and then set to null, so a repeated Dispose does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && this.oemSimulatorCapabilityCache != null)
            {
                try
                {
                    this.oemSimulatorCapabilityCache.Dispose();
                }
                catch
                {
                    //Ignore
                }

                this.oemSimulatorCapabilityCache = null;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion


        public CapabilityRange<uint> ChordStartPause_us { get; }

        public CapabilityRange<double> Dwell_us { get; }

        public ScanVoltageLimitsCapabilities ScanAreaVoltagesCapabilities { get; }

        public ScanVoltageLimitsCapabilities ScanVoltageLimitsCapabilities { get; }
    }
}
