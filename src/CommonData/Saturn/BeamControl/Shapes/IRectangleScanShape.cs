namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes
{
    /// <summary>
    /// A shape of equal lines, one below the other.
    /// </summary>
    public interface IRectangleScanShape : IScanShape
    {
    }
}
