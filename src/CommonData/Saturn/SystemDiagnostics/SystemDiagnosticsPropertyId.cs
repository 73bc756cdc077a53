namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics
{
    /// <summary>
    /// Properties at the root of a system diagnostics node's bag; a name is the path.
    /// </summary>
    public enum SystemDiagnosticsPropertyId
    {
        AutoUpdate,
        TestProperty1,
        TestProperty2,
        TestProperty3,
        TestProperty4,
        TestProperty5,
        TestProperty6,
        TestProperty_I2CRead,
        UpdatePeriod,
    }
}
