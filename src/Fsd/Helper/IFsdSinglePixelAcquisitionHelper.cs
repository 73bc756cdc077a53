using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;

using Microsoft.Practices.EnterpriseLibrary.Validation;

using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd.Helper
{
    /// <summary>
    /// The FsdSinglePixelAcquisition async API provides the
    /// following functionality:
    /// 1. Initializing to prepare hardware for acquisitions
    /// 2. Setting up acquisition parameters required prior to performing acquisition
    /// 3. Performing the acquisition 
    /// </summary>
    public interface IFsdSinglePixelAcquisitionHelper: IDisposable
    {
        /// <summary>
        /// Occurs when [acquisition finished].
        /// </summary>
        event EventHandler<SaturnAcquisitionResultEventArgs> AcquisitionFinished;

        /// <summary>
        /// Holds one summed value per input from the last completed acquisition. It is empty before
        /// the first one finishes.
        /// </summary>
        ImmutableArray<int> AcquiredPixelValues { get; }

        /// <summary>
        /// Returns the number of acquisition inputs
        /// </summary>
        int NumberOfInputs { get; }

        bool IsServerAcquiring { get; }

        /// <summary>
        /// Expects inputGainAndOffsets to hold one entry per detector input. Returns false when the
        /// settings were not applied.
        /// </summary>
        bool SetupAcquisition(
            double dwell_us,
            InputGainAndOffset[] inputGainAndOffsets);

        /// <summary>
        /// Throws if the server is already acquiring. When the acquisition finishes,
        /// AcquisitionFinished is raised.
        /// </summary>
        bool StartSinglePixelAcquisition();

        ValidationResults ValidationResults { get; }
    }
}
