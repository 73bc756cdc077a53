/*
 * Reads the beam control server's limits for six settings once, at construction, through a
 * capability cache built over the client's property bag. Each capability is cast to the range or
 * list type expected for its property and kept in a get-only property. These values never change
 * after the constructor returns. Dispose releases the cache but leaves those properties readable.
 */
namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl.Helper
{
    #region

    using System;
    using Mustang.Acquisition.CommonData.Saturn.Acquisition;
    using Mustang.Acquisition.CommonData.Saturn.BeamControl;
    using Mustang.Acquisition.CommonData.Saturn.Capabilities;

    #endregion

    public sealed class BeamControlCapabilityHelper : IBeamControlCapabilityHelper
    {
        #region Fields

        private readonly BeamControlControlClient controlClient;
        /// <summary>
        /// Not readonly, so Dispose can release it and clear the reference. Nothing reads it after
        /// the constructor.
        /// </summary>
        private BeamControlCapabilityCache capabilityCache;

        #endregion

        #region Constructors

        public BeamControlCapabilityHelper(BeamControlControlClient controlClient)
        {
            this.controlClient = controlClient;
            this.capabilityCache = new BeamControlCapabilityCache(this.controlClient.PropertyBag);
            // All six capabilities are requested together before the individual reads below.
            this.capabilityCache.FetchCapabilities(BeamControlPropertyId.ChordStartPause_us,
                                                   BeamControlPropertyId.Dwell_us,
                                                   BeamControlPropertyId.MainsSyncMode,
                                                   BeamControlPropertyId.RunUpPixels,
                                                   BeamControlPropertyId.ScanAreaVoltages,
                                                   BeamControlPropertyId.ScanVoltageLimits);

            // A capability that the server lacks, or that has another type, stays null.
            this.ChordStartPauseCapabilities = this.capabilityCache.GetCapability(BeamControlPropertyId.ChordStartPause_us) as CapabilityRange<uint>;
            this.DwellTimeCapabilities = this.capabilityCache.GetCapability(BeamControlPropertyId.Dwell_us) as CapabilityRange<double>;
            this.MainsSyncModeCapabilities = this.capabilityCache.GetCapability(BeamControlPropertyId.MainsSyncMode) as CapabilityList<MainsSyncMode>;
            this.RunUpPixelsCapabilities = this.capabilityCache.GetCapability(BeamControlPropertyId.RunUpPixels) as CapabilityRange<uint>;
            this.ScanAreaVoltagesCapabilities = this.capabilityCache.GetCapability(BeamControlPropertyId.ScanAreaVoltages) as ScanVoltageLimitsCapabilities;
            this.ScanVoltageLimitsCapabilities = this.capabilityCache.GetCapability(BeamControlPropertyId.ScanVoltageLimits) as ScanVoltageLimitsCapabilities;
        }

        #endregion

        #region Methods

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The first Dispose clears the field, so the null check makes a second call a
                // no-op.
                if (this.capabilityCache != null)
                {
                    this.capabilityCache.Dispose();
                    this.capabilityCache = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Each of these is assigned once in the constructor. It holds the capability object itself
        /// rather than going through the cache, so it stays readable after Dispose.
        /// </summary>
        public CapabilityRange<uint> ChordStartPauseCapabilities { get; }
        public CapabilityRange<double> DwellTimeCapabilities { get; }
        public CapabilityList<MainsSyncMode> MainsSyncModeCapabilities { get; }
        public CapabilityRange<uint> RunUpPixelsCapabilities { get; }
        /// <summary>
        /// The scan area voltages capability uses the same ScanVoltageLimitsCapabilities type as
        /// the voltage limits.
        /// </summary>
        public ScanVoltageLimitsCapabilities ScanAreaVoltagesCapabilities { get; }
        public ScanVoltageLimitsCapabilities ScanVoltageLimitsCapabilities { get; }

        #region Public Methods

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
