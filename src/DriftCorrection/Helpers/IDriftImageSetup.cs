using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
using System;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DriftCorrection.Helpers
{
    /// <summary>
    /// Helper that prepares and tracks acquisition of the images used for drift measurement.
    /// </summary>
    public interface IDriftImageSetup : IDisposable
    {
        #region Methods

        /// <summary>
        /// Tells the helper that the acquisition identified by sourceId has finished.
        /// </summary>
        void AcquisitionComplete(int sourceId);

        /// <summary>
        /// The helper can setup all the properties on FoV, Acq, Detector, BC, for acquiring the drift images
        /// </summary>
        void SetupPropertiesForDrift();

        /// <summary>
        /// Dwell times allowed when acquiring drift images.
        /// </summary>
        CapabilityRange<double> DwellRange { get; }

        bool IsAcquiring { get; }

        /// <summary>
        /// Distinguishes acquiring specifically for drift from acquiring in general, which
        /// IsAcquiring reports.
        /// </summary>
        bool IsAcquiringDrift { get; }

        #endregion
    }
}
