using System.Collections.Generic;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes
{
    /// <summary>
    /// A shape that the beam traces as lines of pixels, in scan order.
    /// </summary>
    public interface IScanShape
    {
        IEnumerable<ScanLine> Lines { get; }
    }
}
