using System;
using System.Collections.Immutable;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd.Helper
{
    /// <summary>
    /// Acquires a single pixel from every FSD input. Call SetupAcquisition first; if it returns
    /// false, ValidationResults says why. Results appear in AcquiredPixelValues after
    /// AcquisitionFinished is raised.
    /// </summary>
    public interface IFsdSinglePixelAcquisitionHelper : IDisposable
    {
        #region Events

        /// <summary>
        /// Raised once the single pixel acquisition completes. AcquiredPixelValues should be read
        /// only after this event.
        /// </summary>
        event EventHandler<SaturnAcquisitionResultEventArgs> AcquisitionFinished;

        #endregion

        #region Properties

        /// <summary>
        /// Returns the immutable array of the acquired pixel values
        /// </summary>
        ImmutableArray<int> AcquiredPixelValues { get; }

        /// <summary>
        /// Returns the number of acquisition inputs
        /// </summary>
        int NumberOfInputs { get; }

        /// <summary>
        /// Is acquiring
        /// </summary>
        bool IsServerAcquiring { get; }

        /// <summary>
        /// Gets the validation results.
        /// </summary>
        ValidationResults ValidationResults { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Sets up the acquisition
        /// </summary>
        /// <param name="dwell_us"></param>
        /// <param name="inputGainAndOffsets"></param>
        /// <returns></returns>
        bool SetupAcquisition(double dwell_us, InputGainAndOffset[] inputGainAndOffsets);

        /// <summary>
        /// Runs the single pixel acquisition
        /// </summary>
        /// <returns></returns>
        bool StartSinglePixelAcquisition();

        #endregion
    }
}
