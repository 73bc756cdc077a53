/*
 * A data contract that holds one drift correction XY offset applied to a pixel position, together
 * with the chord, the position in that chord and an integer reason code.
 */
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DriftCorrection
{
    /// <summary>
    /// Provides details of drift correction XY offsets applied to pixel position.
    /// </summary>
    [DataContract(
        Name = nameof(OffsetAppliedState), 
        Namespace = "http://schemas.example/acquisition/saturn/driftcorrection"
        )]
    public class OffsetAppliedState
    {
        public OffsetAppliedState(double xOffset, double yOffset, int chord, int positionInChord, int reason)
        {
            XOffset = xOffset;
            YOffset = yOffset;
            Chord = chord;
            PositionInChord = positionInChord;
            Reason = reason;
        }

        /// <summary>
        /// The setters are private, so values come from the constructor or from data contract
        /// deserialization, which writes DataMember properties directly.
        /// </summary>
        [DataMember]
        public double XOffset { get; private set; }

        [DataMember]
        public double YOffset { get; private set; }

        [DataMember]
        public int Chord { get; private set; }

        [DataMember]
        public int PositionInChord { get; private set; }

        [DataMember]
        public int Reason { get; private set; }       
    }
}
