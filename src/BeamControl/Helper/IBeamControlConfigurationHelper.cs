using System;
using System.ComponentModel;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.BeamControl.Helper
{
    /// <summary>
    /// Configuration of the beam control component. Because it raises PropertyChanged, bound views
    /// update when settings such as ScanAreaVoltages or ScanVoltageLimits change on the server.
    /// </summary>
    public interface IBeamControlConfigurationHelper : INotifyPropertyChanged, IDisposable
    {
        #region Properties

        /// <summary>
        /// Gets or sets the external control mode.
        /// </summary>
        bool ExternalControl { get; set; }

        /// <summary>
        /// Whether an external mains sync signal has been detected or not.
        /// </summary>
        bool ExternalMainsSyncSignalDetected { get; }

        /// <summary>
        /// Gets whether the hardware supports mapping pixel sync out.
        /// </summary>
        bool HasMappingPixelSyncOut { get; }

        /// <summary>
        /// Gets or sets the mains sync mode.
        /// </summary>
        MainsSyncMode MainsSyncMode { get; set; }

        /// <summary>
        /// Gets or sets whether the mapping pixel sync out is enabled.
        /// </summary>
        bool MappingPixelSyncOutEnable { get; set; }

        /// <summary>
        /// Gets or sets scan area voltages.
        /// </summary>
        ScanAreaVoltages ScanAreaVoltages { get; set; }

        /// <summary>
        /// Gets or sets the hardware voltage limits.
        /// </summary>
        ScanVoltageLimits ScanVoltageLimits { get; set; }

        /// <summary>
        /// Identifies the component this configuration applies to. It is read-only because the
        /// helper is bound to that one component.
        /// </summary>
        TargetComponentInfo TargetComponentInfo { get; }

        #endregion
    }
}
