/*
 * Reads four beam-control capabilities from a property-bag client once, at construction, and
 * exposes them as read-only properties. The constructor wraps the client's property bag in a
 * capability cache, fetches the four ids in a single call, then reads each one back and casts it
 * to the expected capability type. The cache is kept only so Dispose can release it. The four
 * properties keep their values after disposal, because Dispose touches only the cache.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.PropertyBag;
using System;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.OemSimulator.Helper
{
    public sealed class OemSimulatorCapabilityHelper : IOemSimulatorCapabilityHelper, IDisposable
    {
        private readonly IPropertyBagControlClient oemSimulatorControlClient;

        private OemSimulatorCapabilityCache oemSimulatorCapabilityCache;

        public OemSimulatorCapabilityHelper(IPropertyBagControlClient oemSimulatorControlClient)
        {
            this.oemSimulatorControlClient = oemSimulatorControlClient;
            this.oemSimulatorCapabilityCache = new OemSimulatorCapabilityCache(this.oemSimulatorControlClient.PropertyBag);
            // All four ids are fetched together before any of them is read back below, so the
            // reads work on what this call brought in.
            this.oemSimulatorCapabilityCache.FetchCapabilities(BeamControlPropertyId.ChordStartPause_us,
                                                               BeamControlPropertyId.Dwell_us,
                                                               BeamControlPropertyId.ScanAreaVoltages,
                                                               BeamControlPropertyId.ScanVoltageLimits);

            // A capability that the server lacks, or that has another type, stays null.
            this.ChordStartPause_us = this.oemSimulatorCapabilityCache.GetCapability(BeamControlPropertyId.ChordStartPause_us) as CapabilityRange<uint>;
            this.Dwell_us = this.oemSimulatorCapabilityCache.GetCapability(BeamControlPropertyId.Dwell_us) as CapabilityRange<double>;
            this.ScanAreaVoltagesCapabilities = this.oemSimulatorCapabilityCache.GetCapability(BeamControlPropertyId.ScanAreaVoltages) as ScanVoltageLimitsCapabilities;
            this.ScanVoltageLimitsCapabilities = this.oemSimulatorCapabilityCache.GetCapability(BeamControlPropertyId.ScanVoltageLimits) as ScanVoltageLimitsCapabilities;
        }

        #region IDisposable Members

        /// <summary>
        /// Errors from disposing the cache are swallowed. The field is then nulled, so a second
        /// Dispose does nothing.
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


        /// <summary>
        /// May be null when the server has no such capability or it is not a
        /// CapabilityRange&lt;uint&gt;; the same holds for the other three properties and their
        /// types.
        /// </summary>
        public CapabilityRange<uint> ChordStartPause_us { get; }

        public CapabilityRange<double> Dwell_us { get; }

        public ScanVoltageLimitsCapabilities ScanAreaVoltagesCapabilities { get; }

        public ScanVoltageLimitsCapabilities ScanVoltageLimitsCapabilities { get; }
    }
}
