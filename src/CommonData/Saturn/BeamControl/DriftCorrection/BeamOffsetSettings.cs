using System.Runtime.Serialization;
using System.Windows;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.DriftCorrection
{
    /// <summary>
    /// The beam offset that drift correction asks the beam control to apply: the offset, how it
    /// changes over time, and the step in which the beam control can apply it.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/beamcontrol/driftcorrection")]
    public class BeamOffsetSettings
    {
        [DataMember]
        public Point Offset { get; set; }

        [DataMember]
        public Vector Velocity { get; set; }

        [DataMember]
        public Point Resolution { get; set; }
    }
}
