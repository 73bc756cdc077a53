namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl.Helper
{
    #region

    using System;
    using Mustang.Acquisition.CommonData.Saturn.Acquisition;
    using Mustang.Acquisition.CommonData.Saturn.BeamControl;
    using Mustang.Acquisition.CommonData.Saturn.Capabilities;

    #endregion

    /// <summary>
    /// Exposes capability ranges and lists for the beam controller. Disposing releases the
    /// capability cache once and then drops the reference.
    /// </summary>
    public sealed class BeamControlCapabilityHelper : IBeamControlCapabilityHelper
    {
        #region Fields

        private readonly BeamControlControlClient controlClient;
        private BeamControlCapabilityCache capabilityCache;

        #endregion

        #region Methods

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The null check and reset make a second Dispose harmless.
                if (this.capabilityCache != null)
                {
                    this.capabilityCache.Dispose();
                    this.capabilityCache = null;
                }
            }
        }

        #endregion

        public CapabilityRange<uint> ChordStartPauseCapabilities { get; }
        public CapabilityRange<double> DwellTimeCapabilities { get; }
        public CapabilityList<MainsSyncMode> MainsSyncModeCapabilities { get; }
        public CapabilityRange<uint> RunUpPixelsCapabilities { get; }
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
