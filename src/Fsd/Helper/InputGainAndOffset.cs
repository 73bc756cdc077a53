using JetBrains.Annotations;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd.Helper
{
    /// <summary>
    /// The input gain and offset.
    /// </summary>
    public sealed class InputGainAndOffset
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InputGainAndOffset"/> class.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="gain">The gain.</param>
        /// <param name="offset">The offset.</param>
        public InputGainAndOffset(int index, double gain, uint offset)
        {
            // Values are stored as given and are not checked; the range of index is checked later,
            // by SetupAcquisition.
            this.Gain = gain;
            this.Index = index;
            this.Offset = offset;
        }

        /// <summary>
        /// Gets the gain.
        /// </summary>
        [UsedImplicitly]
        public double Gain { get; }

        /// <summary>
        /// Gets the index.
        /// </summary>
        [UsedImplicitly]
        public int Index { get; }

        /// <summary>
        /// Gets the offset.
        /// </summary>
        [UsedImplicitly]
        public uint Offset { get; }
    }
}
