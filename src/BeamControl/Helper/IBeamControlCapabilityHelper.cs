using System;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl.Helper
{
    /// <summary>
    /// Read-only view of the ranges and lists the beam control hardware accepts. Callers check
    /// requested values against these before setting them, so that out-of-range input is refused on
    /// the client side.
    /// </summary>
    public interface IBeamControlCapabilityHelper : IDisposable
    {
        #region Properties

        /// <summary>
        /// Gets the chord start pause time capabilities.
        /// </summary>
        CapabilityRange<uint> ChordStartPauseCapabilities { get; }

        /// <summary>
        /// Gets the dwell time capabilities.
        /// </summary>
        CapabilityRange<double> DwellTimeCapabilities { get; }

        /// <summary>
        /// Gets the mains sync mode capabilities.
        /// </summary>
        CapabilityList<MainsSyncMode> MainsSyncModeCapabilities { get; }

        /// <summary>
        /// Gets the run-up pixels capabilities.
        /// </summary>
        CapabilityRange<uint> RunUpPixelsCapabilities { get; }

        /// <summary>
        /// Gets scan voltage limits capabilities.
        /// </summary>
        ScanVoltageLimitsCapabilities ScanVoltageLimitsCapabilities { get; }

        /// <summary>
        /// Gets scan area voltages capabilities
        /// </summary>
        ScanVoltageLimitsCapabilities ScanAreaVoltagesCapabilities { get; }

        #endregion
    }
}
