namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes
{
    /// <summary>
    /// One line of a shape: the number of pixels the beam steps through.
    /// </summary>
    public class ScanLine
    {
        public ScanLine(int lineSteps)
        {
            this.LineSteps = lineSteps;
        }

        public int LineSteps { get; }
    }
}
