/*
 * Keeps a rectangle as two counts, because every line has the same pixel count, and builds its
 * lines only when Lines is read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes
{
    [DataContract(Namespace = "http://contracts.example/acquisition/saturn/beamcontrol/shapes")]
    public class RectangleScanShape : IRectangleScanShape
    {
        [DataMember(Name = "LineSteps")]
        private int lineSteps;

        [DataMember(Name = "LineCount")]
        private int lineCount;

        public RectangleScanShape(int lineSteps, int lineCount)
        {
            this.lineSteps = lineSteps;
            this.lineCount = lineCount;
        }

        /// <summary>
        /// Deferred, so each enumeration makes new lines: lineSteps 512 and lineCount 3 give three
        /// lines of 512, and lineCount 0 gives none; a negative lineCount makes Enumerable.Range
        /// throw.
        /// </summary>
        public IEnumerable<ScanLine> Lines => Enumerable.Range(0, this.lineCount).Select(i => new ScanLine(this.lineSteps));
    }
}
