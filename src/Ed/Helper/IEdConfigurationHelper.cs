using System;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed.Helper
{
    /// <summary>
    /// ED configuration. Component information is kept per segment, so each segment index can map
    /// to a different target component.
    /// </summary>
    public interface IEdConfigurationHelper : IDisposable
    {
        #region Properties

        /// <summary>
        /// Gets and sets the detector cable length.
        /// </summary>
        double DetectorCableLength { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Obtain the target component information for the specified segment.
        /// </summary>
        /// <param name="segmentIndex"></param>
        TargetComponentInfo GetTargetComponentInfo(byte segmentIndex);

        #endregion
    }
}
