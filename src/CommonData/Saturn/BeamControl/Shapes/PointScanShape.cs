using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes
{
    /// <summary>
    /// A single spot: one line of one pixel.
    /// </summary>
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/beamcontrol/shapes")]
    public class PointScanShape : IScanShape
    {
        public IEnumerable<ScanLine> Lines
        {
            get { yield return new ScanLine(1); }
        }
    }
}
