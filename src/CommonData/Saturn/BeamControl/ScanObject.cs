using System.Runtime.Serialization;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// One object of a scan: the shape the beam traces, line by line.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/beamcontrol")]
    [KnownType(typeof(LineScanShape))]
    [KnownType(typeof(RectangleScanShape))]
    [KnownType(typeof(PointScanShape))]
    public class ScanObject
    {
        public ScanObject(IScanShape shape)
        {
            this.Shape = shape;
        }

        [DataMember]
        public IScanShape Shape { get; private set; }
    }
}
