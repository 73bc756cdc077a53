/*
 * Describes one scan line of a fixed pixel count; only lineSteps is serialised, and it becomes a
 * ScanLine only when Lines is read.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes
{
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/beamcontrol/shapes")]
    public class LineScanShape : ILineScanShape
    {
        [DataMember(Name = "LineSteps")]
        private int lineSteps;

        public LineScanShape(int lineSteps)
        {
            this.lineSteps = lineSteps;
        }

        public IEnumerable<ScanLine> Lines
        {
            // Each enumeration yields one new ScanLine.
            get { yield return new ScanLine(this.lineSteps); }
        }
    }
}
