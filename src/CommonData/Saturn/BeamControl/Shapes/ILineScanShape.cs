namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes
{
    /// <summary>
    /// A shape of a single line.
    /// </summary>
    public interface ILineScanShape : IScanShape
    {
    }
}
