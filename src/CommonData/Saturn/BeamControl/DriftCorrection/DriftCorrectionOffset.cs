using System.Runtime.Serialization;
using System.Windows;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.DriftCorrection
{
    /// <summary>
    /// The drift correction offset that the beam control currently applies.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/beamcontrol/driftcorrection")]
    public class DriftCorrectionOffset
    {
        public DriftCorrectionOffset(Point offset)
        {
            this.Offset = offset;
        }

        [DataMember]
        public Point Offset { get; private set; }
    }
}
