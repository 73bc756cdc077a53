/*
 * Lists the ED buffer kinds: payload types use 1 to 9, and acquisition, frame, ADC sample-set and
 * scan-object lifecycle markers start at 129.
 */
using System.Diagnostics.CodeAnalysis;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed
{
    /// <summary>
    /// Silences code-analysis rule CA1502 for this enum.
    /// </summary>
    [SuppressMessage( "Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity" )]
    public enum EdBufferType : int
    {
        /// <summary>
        ///     Unknown type
        /// </summary>
        Unknown = 0,
        SpectrumEvents = 1,
        StrobeEvents = 2,
        BinnedSpectrumArray = 3,
        BinnedStrobeArray = 4,
        AdjustedTimeUpdate = 5,
        BusyTimeUpdate = 6,
        AdcSampleRate = 7,
        AdcSampleEvents = 8,
        BufferedData = 9,

        /// <summary>
        /// Lifecycle markers begin here, leaving values 10 to 128 unassigned.
        /// </summary>
        AcquisitionStarting = 129,
        AcquisitionFrameStarting = 130,
        AcquisitionFrameComplete = 131,
        AcquisitionFinished = 132,
        AdcSampleSetStarting = 133,
        AdcSampleSetComplete = 134,
        ScanObjectStarting = 135,
        ScanObjectFinished = 136
    }
}
