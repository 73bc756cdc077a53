using System.Runtime.Serialization;
using System.Windows;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// The area that a scan covers, as the voltages of the X and Y scan outputs. Equal when the
    /// areas are equal.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/beamcontrol")]
    public class ScanAreaVoltages
    {
        public ScanAreaVoltages(Rect area)
        {
            this.Area = area;
        }

        [DataMember]
        public Rect Area { get; private set; }

        public static bool operator ==(ScanAreaVoltages left, ScanAreaVoltages right) => Equals(left, right);

        public static bool operator !=(ScanAreaVoltages left, ScanAreaVoltages right) => !Equals(left, right);

        public override bool Equals(object obj) => obj is ScanAreaVoltages other && other.Area == this.Area;

        public override int GetHashCode() => this.Area.GetHashCode();
    }
}
