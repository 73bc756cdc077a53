using System;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DriftCorrection
{
    /// <summary>
    /// Arguments of OffsetChanged event.
    /// </summary>
    public class OffsetChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OffsetChangedEventArgs"/> class.
        /// </summary>
        /// <param name="xOffset">X pixel offsets applied.</param>
        /// <param name="yOffset">Y pixel offsets applied.</param>
        /// <param name="chord">Chord id of pixel with applied offsets.</param>
        /// <param name="positionInChord">Position in chord of pixel with applied offsets.</param>
        /// <param name="reason">Reason for pixel position drift correction offset applied i.e. chord start, pixel increments.</param>
        public OffsetChangedEventArgs(double xOffset, double yOffset, int chord, int positionInChord, int reason)
        {
            XOffset = xOffset;
            YOffset = yOffset;
            Chord = chord;
            PositionInChord = positionInChord;
            Reason = reason;
        }

        /// <summary>
        /// Gets X pixel offset applied.
        /// </summary>
        /// <value>
        /// The X offset.
        /// </value>
        public double XOffset { get; }

        /// <summary>
        /// Gets Y pixel offset applied.
        /// </summary>
        /// <value>
        /// The Y offset.
        /// </value>
        public double YOffset { get; }

        /// <summary>
        /// Gets Chord id of pixel with applied offsets.
        /// </summary>
        /// <value>
        /// The chord.
        /// </value>
        public int Chord { get; }

        /// <summary>
        /// Gets Position in chord of pixel with applied offsets.
        /// </summary>
        /// <value>
        /// The position in chord.
        /// </value>
        public int PositionInChord { get; }
       
        /// <summary>
        /// Gets Reason for pixel position drift correction offset applied i.e. chord start, pixel increments.
        /// </summary>
        /// <value>
        /// The reason.
        /// </value>
        public int Reason { get; }
    }
}
