namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Io
{
    /// <summary>
    /// The level of a digital input or output.
    /// </summary>
    public enum IoState
    {
        Low,
        High,
    }
}
