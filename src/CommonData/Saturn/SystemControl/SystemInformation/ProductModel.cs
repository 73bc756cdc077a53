namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.SystemInformation
{
    /// <summary>
    /// The kind of hardware box.
    /// </summary>
    public enum ProductModel
    {
        OEMSim,
    }
}
