using System;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd.Helper
{
    /// <summary>
    /// Ranges the FSD hardware accepts. AllowedNumberOfInputs gives the number of entries in
    /// IFsdDetectorHelper.InputArray.
    /// </summary>
    public interface IFsdCapabilityHelper : IDisposable
    {
        #region Properties

        /// <summary>
        /// Gets the dwell time capabilities.
        /// </summary>
        CapabilityRange<double> AllowedDwell_us { get; }

        /// <summary>
        /// Gets the digital gain capabilities.
        /// </summary>
        CapabilityRange<double> AllowedDigitalGain { get; }

        /// <summary>
        /// Gets the allowed pedestal value.
        /// </summary>
        CapabilityRange<uint> AllowedPedestal { get; }

        /// <summary>
        /// Gets the allowed pixel value.
        /// </summary>
        CapabilityRange<double> AllowedPixelValue { get; }

        /// <summary>
        /// Gets the allowed number of inputs.
        /// </summary>
        int AllowedNumberOfInputs { get; }

        #endregion
    }
}
