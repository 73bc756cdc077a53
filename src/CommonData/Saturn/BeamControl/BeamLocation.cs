using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// A position of the beam, as the voltages of the X and Y scan outputs.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/beamcontrol")]
    public class BeamLocation
    {
        public BeamLocation(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        [DataMember]
        public double X { get; private set; }

        [DataMember]
        public double Y { get; private set; }
    }
}
