using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// The lowest and highest voltage that the X and Y scan outputs may drive. Equal when both
    /// bounds are equal.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/beamcontrol")]
    public class ScanVoltageLimits
    {
        public ScanVoltageLimits(double minimum, double maximum)
        {
            this.Minimum = minimum;
            this.Maximum = maximum;
        }

        [DataMember]
        public double Minimum { get; private set; }

        [DataMember]
        public double Maximum { get; private set; }

        public static bool operator ==(ScanVoltageLimits left, ScanVoltageLimits right) => Equals(left, right);

        public static bool operator !=(ScanVoltageLimits left, ScanVoltageLimits right) => !Equals(left, right);

        public override bool Equals(object obj) => obj is ScanVoltageLimits other && other.Minimum == this.Minimum && other.Maximum == this.Maximum;

        public override int GetHashCode() => this.Minimum.GetHashCode() ^ this.Maximum.GetHashCode();
    }
}
