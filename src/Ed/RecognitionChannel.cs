/*
 * Carries one recognition channel's enable flag, length and threshold as three data-contract
 * members that can be read and written. ToString prints them using invariant culture.
 */
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed
{
    [DataContract(Namespace = "http://acquisition.example/acquisition/saturn/ed")]
    public class RecognitionChannel
    {
        public RecognitionChannel(bool enabled, double length_s, uint threshold)
        {
            Enabled = enabled;
            Length_s = length_s;
            Threshold = threshold;
        }

        [DataMember]
        public bool Enabled { get; set; }

        [DataMember]
        public double Length_s { get; set; }

        [DataMember]
        public uint Threshold { get; set; }

        /// <summary>
        /// The labels differ from the property names, as in "Enabled: True, ChannelLength_s: 0.5,
        /// ChannelThreshold: 100".
        /// </summary>
        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "Enabled: {0}, ChannelLength_s: {1}, ChannelThreshold: {2}", Enabled, Length_s, Threshold);
        }
    }
}
