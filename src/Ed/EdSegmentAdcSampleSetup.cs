/*
 * An immutable setup for ADC sampling on one segment: the segment index, an enabled flag and three
 * recognition channels, all fixed in the constructor. ToString lists each property as a "Name :
 * value" line, formatted with the invariant culture.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;

using JetBrains.Annotations;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed
{
    public class EdSegmentAdcSampleSetup
    {
        /// <summary>
        /// The arguments are stored as given, with no range check on the segment index.
        /// </summary>
        public EdSegmentAdcSampleSetup(
            int segmentIndex,
            bool enabled,
            RecognitionChannel recognitionChannel0,
            RecognitionChannel recognitionChannel1,
            RecognitionChannel recognitionChannel2)
        {
            this.SegmentIndex = segmentIndex;
            this.Enabled = enabled;
            this.RecognitionChannel0 = recognitionChannel0;
            this.RecognitionChannel1 = recognitionChannel1;
            this.RecognitionChannel2 = recognitionChannel2;
        }

        public RecognitionChannel RecognitionChannel0 { get; }

        public RecognitionChannel RecognitionChannel1 { get; }

        public RecognitionChannel RecognitionChannel2 { get; }

        public int SegmentIndex { get; }

        public bool Enabled { get; }

        public override string ToString()
        {
            // Each AppendLine adds a line break, so the text has five lines and ends with a
            // trailing break, for example "SegmentIndex : 2" followed by "Enabled : True".
            StringBuilder sb = new StringBuilder();

            // The nameof expressions keep the labels in step with the property names if those are
            // renamed.
            sb.AppendLine(FormattableString.Invariant($"{nameof(this.SegmentIndex)} : {this.SegmentIndex}"));
            sb.AppendLine(FormattableString.Invariant($"{nameof(this.Enabled)} : {this.Enabled}"));
            sb.AppendLine(FormattableString.Invariant($"{nameof(this.RecognitionChannel0)} : {this.RecognitionChannel0}"));
            sb.AppendLine(FormattableString.Invariant($"{nameof(this.RecognitionChannel1)} : {this.RecognitionChannel1}"));
            sb.AppendLine(FormattableString.Invariant($"{nameof(this.RecognitionChannel2)} : {this.RecognitionChannel2}"));

            return sb.ToString();
        }
    }
}
