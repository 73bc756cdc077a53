namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl.Helper
{
    #region

    using System;
    using Mustang.Acquisition.CommonData.Saturn.Acquisition;
    using Mustang.Acquisition.CommonData.Saturn.BeamControl;
    using Mustang.Acquisition.CommonData.Saturn.Capabilities;

    #endregion

    /// <summary>
    /// Holds the beam controller's capability ranges and lists. Dispose releases the cache once.
    /// </summary>
    public sealed class BeamControlCapabilityHelper : IBeamControlCapabilityHelper
    {
        #region Fields

        private readonly BeamControlControlClient controlClient;
        private BeamControlCapabilityCache capabilityCache;

        #endregion

        #region Public Properties

        public CapabilityRange<uint> ChordStartPauseCapabilities { get; }
        public CapabilityRange<double> DwellTimeCapabilities { get; }
        public CapabilityList<MainsSyncMode> MainsSyncModeCapabilities { get; }
        public CapabilityRange<uint> RunUpPixelsCapabilities { get; }
        public ScanVoltageLimitsCapabilities ScanAreaVoltagesCapabilities { get; }
        public ScanVoltageLimitsCapabilities ScanVoltageLimitsCapabilities { get; }

        #endregion

        #region Methods

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Setting the cache to null after disposing it makes a second Dispose call do
                // nothing.
                if (this.capabilityCache != null)
                {
                    this.capabilityCache.Dispose();
                    this.capabilityCache = null;
                }
            }
        }

        #endregion

        #region Public Methods

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
