namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Vacuum
{
    /// <summary>
    /// The vacuum a detector's sensor measures.
    /// </summary>
    public enum VacuumState
    {
        NotAvailable,
        Good,
        Poor,
    }
}
