using System.Runtime.Serialization;
using System.Windows;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.DriftCorrection
{
    /// <summary>
    /// A beam offset that the beam control applied: the offset, the pixel from which it applies,
    /// and why it was applied.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/beamcontrol/driftcorrection")]
    public class BeamOffsetState
    {
        public BeamOffsetState(Point offset, int pixelIndex, int reason)
        {
            this.Offset = offset;
            this.PixelIndex = pixelIndex;
            this.Reason = reason;
        }

        [DataMember]
        public Point Offset { get; private set; }

        [DataMember]
        public int PixelIndex { get; private set; }

        [DataMember]
        public int Reason { get; private set; }
    }
}
