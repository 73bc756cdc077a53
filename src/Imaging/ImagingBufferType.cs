/*
 * Imaging buffer kinds: one image-data payload type, plus acquisition and frame lifecycle markers
 * numbered from 129.
 */
using System.Diagnostics.CodeAnalysis;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging
{
    /// <summary>
    /// Silences code-analysis rule CA1502 for this enum.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    public enum ImagingBufferType : int
    {
        /// <summary>
        /// Unknown type
        /// </summary>
        Unknown = 0,
        ImageData = 1,

        AcquisitionStarting = 129,
        AcquisitionFrameStarting = 130,
        AcquisitionFrameComplete = 131,
        AcquisitionFinished = 132
    }
}
